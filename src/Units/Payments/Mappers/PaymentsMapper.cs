/*
 * Extension methods that copy payments between the JSON model and the database entity, field for
 * field across all eleven fields, so a field added to one side must be added to both mappings
 * here. The sync service uses ToEntities to store a downloaded page.
 */
using System.Collections.Generic;
using System.Linq;

using welbeTra.Core.Units.Payments.Entities;
using welbeTra.Core.Units.Payments.Models;

namespace welbeTra.Core.Units.Payments.Mappers
{
    public static class PaymentsMapper
    {
        public static PaymentEntity ToEntity(this Payment payment)
        {
            // A null payment maps to null rather than throwing.
            if (payment == null)
            {
                return null;
            }
            return new PaymentEntity
            {
                Amount = payment.Amount,
                ArticleId = payment.ArticleId,
                CashboxId = payment.CashboxId,
                Comment = payment.Comment,
                DepartmentId = payment.DepartmentId,
                Id = payment.Id,
                Type = payment.Type,
                UserId = payment.UserId,
                LastUpdated = payment.LastUpdated,
                CreationDate = payment.CreationDate,
                DebitCredit = payment.DebitCredit
            };
        }

        public static List<PaymentEntity> ToEntities(this IEnumerable<Payment> payments)
        {
            var result = new List<PaymentEntity>();
            // Null or empty input yields a new empty list, never null, so callers can insert it
            // directly; null elements inside a non-empty sequence still become null entries.
            if (payments == null || !payments.Any())
            {
                return result;
            }
            result.AddRange(payments.Select(x => x.ToEntity()));
            return result;
        }

        /// <summary>
        /// Reverse of ToEntity, with the same null handling.
        /// </summary>
        public static Payment ToDto(this PaymentEntity payment)
        {
            if (payment == null)
            {
                return null;
            }
            return new Payment
            {
                CreationDate = payment.CreationDate,
                Id = payment.Id,
                Comment = payment.Comment,
                LastUpdated = payment.LastUpdated,
                UserId = payment.UserId,
                CashboxId = payment.CashboxId,
                ArticleId = payment.ArticleId,
                DepartmentId = payment.DepartmentId,
                Type = payment.Type,
                Amount = payment.Amount,
                DebitCredit = payment.DebitCredit
            };
        }
    }
}
