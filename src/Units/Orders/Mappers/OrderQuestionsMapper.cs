/*
 * Converts preanalytic questions between the model and the stored OrderQuestionEntity with
 * extension methods; single-item methods return null for null input, and the list methods drop
 * those nulls and return an empty list for a null or empty sequence. The model carries no order
 * link, so the caller supplies the order id when saving and it is dropped when loading.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Models;

namespace welbeTra.Core.Units.Orders.Mappers
{
    public static class OrderQuestionsMapper
    {
        /// <summary>
        /// The same orderId is stamped on every entity made in one call; for example two questions
        /// mapped with "A1" both get OrderId "A1".
        /// </summary>
        public static OrderQuestionEntity ToEntity(this PreanalyticQuestion question, string orderId)
        {
            if (question == null)
                return null;

            return new OrderQuestionEntity
            {
                Id = question.Id,
                OrderId = orderId,
                Answer = question.Answer,
                Question = question.Question,
                ExtId = question.ExtId,
                InfoOnly = question.InfoOnly
            };
        }

        public static List<OrderQuestionEntity> ToEntities(this IEnumerable<PreanalyticQuestion> questions, string orderId)
        {
            var result = new List<OrderQuestionEntity>();
            if (questions == null || !questions.Any())
                return result;

            result.AddRange(questions.Select(x => x.ToEntity(orderId)).Where(x => x != null));
            return result;
        }

        public static PreanalyticQuestion ToModel(this OrderQuestionEntity question)
        {
            if (question == null)
                return null;

            return new PreanalyticQuestion
            {
                Id = question.Id,
                Answer = question.Answer,
                Question = question.Question,
                ExtId = question.ExtId,
                InfoOnly = question.InfoOnly
            };
        }

        public static List<PreanalyticQuestion> ToModels(this IEnumerable<OrderQuestionEntity> questions)
        {
            var result = new List<PreanalyticQuestion>();
            if (questions == null || !questions.Any())
                return result;

            result.AddRange(questions.Select(x => x.ToModel()).Where(x => x != null));
            return result;
        }
    }
}
