/*
 * Converts order data between shapes with extension methods: the Order model into the OrderEntity
 * storage record, a sequence of models into a list of entities, and an OrderCompletionPOCO into
 * either an Order or an OrderEntity. Every method returns null for a null input and copies fields
 * one by one, and the list method reuses the single-item one. The two completion mappers turn the
 * selected discount, patient and doctor objects into their ids, and only the model mapping also
 * carries services, tubes and questions.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Models;

namespace welbeTra.Core.Units.Orders.Mappers
{
    public static class OrderMapper
    {
        /// <summary>
        /// Copies each field straight across with no conversion; services, tubes and questions on
        /// the model are not carried into the entity.
        /// </summary>
        public static OrderEntity ToEntity(this Order order)
        {
            if (order == null)
                return null;

            return new OrderEntity
            {
                Id = order.Id,
                DepartmentId = order.DepartmentId,
                CreatorId = order.CreatorId,
                ResponsibleUserId = order.ResponsibleUserId,
                Status = order.Status,
                CreationDateTime = order.CreationDateTime,
                ExecutionDateTime = order.ExecutionDateTime,
                Price = order.Price,
                DiscountAmount = order.DiscountAmount,
                WebCode = order.WebCode,
                OrderType = order.OrderType,
                Barcode = order.Barcode,
                DiscountId = order.DiscountId,
                DiscountNumber = order.DiscountNumber,
                PatientId = order.PatientId,
                DoctorId = order.DoctorId,
                Comment = order.Comment,
                Amount = order.Amount,
                WorkingDays = order.WorkingDays,
                PaymentId = order.PaymentId,
                RefundType = order.RefundType,
                LastUpdated = order.LastUpdated,
                SubstanceType = order.SubstanceType,
                CreatorFullName = order.CreatorFullName
            };
        }

        public static List<OrderEntity> ToEntities(this IEnumerable<Order> orders)
        {
            var result = new List<OrderEntity>();
            // A null or empty sequence yields a new empty list, so callers never get null back.
            if (orders == null || !orders.Any())
                return result;

            // ToEntity returns null only for null elements, and the Where drops those; for example
            // three orders with one null element give a list of two entities.
            result.AddRange(orders.Select(x => x.ToEntity()).Where(x => x != null));
            return result;
        }

        /// <summary>
        /// Builds the Order model from the completion state: TotalWorkingDays becomes WorkingDays,
        /// SelectedSubstanceType becomes SubstanceType, and an unselected discount, patient or
        /// doctor gives a null id through the ?. operator.
        /// </summary>
        public static Order CompletionPocoToDto(this OrderCompletionPOCO order)
        {
            // The cast to object makes this a plain reference check, bypassing any == operator the
            // type may define.
            if ((object)order == null)
                return null;

            // OrderServiceItemsSource must be non-null here, since Select on a null source throws
            // ArgumentNullException; each service item is converted with its own PocoToDto.
            return new Order
            {
                Id = order.Id,
                DepartmentId = order.DepartmentId,
                Amount = order.Amount,
                CreatorId = order.CreatorId,
                CreationDateTime = order.CreationDateTime,
                OrderType = order.OrderType,
                RefundType = order.RefundType,
                ExecutionDateTime = order.ExecutionDateTime,
                Status = order.Status,
                WorkingDays = order.TotalWorkingDays,
                Barcode = order.Barcode,
                Comment = order.Comment,
                WebCode = order.WebCode,
                ResponsibleUserId = order.ResponsibleUserId,
                DiscountId = order.SelectedDiscount?.Id,
                Price = order.Price,
                DiscountAmount = order.DiscountAmount,
                PatientId = order.SelectedPatient?.Id,
                PaymentId = order.PaymentId,
                LastUpdated = order.LastUpdated,
                DiscountNumber = order.DiscountNumber,
                DoctorId = order.SelectedDoctor?.Id,
                OrdersServices = order.OrderServiceItemsSource.Select(x => x.PocoToDto()),
                SubstanceType = order.SelectedSubstanceType,
                CreatorFullName = order.CreatorFullName,
                Tubes = order.PreanalyticsTubesItemsSource,
                Questions = order.GetQuestions()
            };
        }

        /// <summary>
        /// Produces the storage record straight from the completion state, with the same renamings
        /// and null-safe ids as CompletionPocoToDto but without services, tubes, questions or the
        /// creator's full name.
        /// </summary>
        public static OrderEntity CompletionPocoToEntity(this OrderCompletionPOCO order)
        {
            if ((object)order == null)
                return null;

            return new OrderEntity
            {
                Id = order.Id,
                Barcode = order.Barcode,
                DiscountId = order.SelectedDiscount?.Id,
                DoctorId = order.SelectedDoctor?.Id,
                PatientId = order.SelectedPatient?.Id,
                DiscountNumber = order.DiscountNumber,
                CreationDateTime = order.CreationDateTime,
                Comment = order.Comment,
                WebCode = order.WebCode,
                CreatorId = order.CreatorId,
                Status = order.Status,
                DepartmentId = order.DepartmentId,
                WorkingDays = order.TotalWorkingDays,
                ResponsibleUserId = order.ResponsibleUserId,
                Amount = order.Amount,
                Price = order.Price,
                PaymentId = order.PaymentId,
                DiscountAmount = order.DiscountAmount,
                OrderType = order.OrderType,
                ExecutionDateTime = order.ExecutionDateTime,
                RefundType = order.RefundType,
                LastUpdated = order.LastUpdated,
                SubstanceType = order.SelectedSubstanceType
            };
        }
    }
}
