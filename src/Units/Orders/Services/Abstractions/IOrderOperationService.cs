/*
 * Declares async write operations on orders: save, proceed with a payment, repeat, delete, refund,
 * barcode and doctor changes, and a batch save of callout orders. Save, proceed and repeat share
 * one argument shape: an order entity with its service, tube and question lists.
 */
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Payments.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace welbeTra.Core.Units.Orders.Services.Abstractions
{
	public interface IOrderOperationService
	{
        Task SaveOrder(OrderEntity order, List<OrderServicePOCO> orderServices, 
                       List<PreanalyticTube> preanalyticsTubes, List<PreanalyticQuestion> preanalyticsQuestions);

        Task DeleteOrder(string orderId);

        /// <summary>
        /// Takes the same arguments as SaveOrder plus a trailing PaymentEntity, the only order
        /// operation here that receives a payment.
        /// </summary>
        Task ProceedOrder(OrderEntity order, List<OrderServicePOCO> orderServices, List<PreanalyticTube> preanalyticsTubes, List<PreanalyticQuestion> preanalyticsQuestions, PaymentEntity payment);

        Task RepeatOrder(OrderEntity orderEntity, List<OrderServicePOCO> orderServices, List<PreanalyticTube> preanalyticsTubes, List<PreanalyticQuestion> preanalyticsQuestions);

        Task Refund(string orderId);

        Task FixOrderBarcode(OrderEntity order);

        Task ChangeOrderDoctor(OrderEntity order);

        Task SaveCalloutOrders(List<OrderCompletionPOCO> orders); 
	}
}
