using System.Reflection;
using MvvmCross.Platform;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Enums;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Orders.API.Abstractions;
using welbeTra.Core.Units.Orders.DTO;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Orders.Services.Implementation;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Services.Abstractions;
using Xunit;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// The order editor (jobs D1-D4): the discount reaches the amount the patient pays, and a draft
    /// is saved with its services and answered questions.
    /// </summary>
    public class OrderCompletionTests
    {
        private OrderEntity _savedOrder;
        private List<OrderServicePOCO> _savedServices;
        private List<PreanalyticQuestion> _savedQuestions;

        public OrderCompletionTests()
        {
            Mvx.ClearAll();
            // Service "C" may not be discounted in this department; the discount covers A, B and C.
            Mvx.RegisterSingleton<IDiscountCounterService>(new DiscountCounterService(Fake<IDepartmentServiceInfoCacheService>.Of(
                (name, args) => Task.FromResult<bool?>((string)args[1] != "C"))));
            Mvx.RegisterSingleton(Fake<IDiscountServiceCacheService>.Of((name, args) => Task.FromResult(
                new[] { "A", "B", "C" }.Select(id => new ServiceView { Id = id }).ToList())));
            Mvx.RegisterSingleton(Fake<IOrdersApiService>.Of((name, args) => Task.FromResult(new TryApiResult<GetPreanalyticsResponse>(true,
                new GetPreanalyticsResponse
                {
                    Tubes = new List<PreanalyticTube> { new PreanalyticTube { ExtId = 1, Quantity = 1 } },
                    Questions = new List<PreanalyticQuestion> { new PreanalyticQuestion { ExtId = 7, Question = "Fasting?" } }
                }, null))));
            Mvx.RegisterSingleton(Fake<IOrderOperationService>.Of((name, args) =>
            {
                _savedOrder = (OrderEntity)args[0];
                _savedServices = (List<OrderServicePOCO>)args[1];
                _savedQuestions = (List<PreanalyticQuestion>)args[3];
                return Task.CompletedTask;
            }));
        }

        private static DepartmentOrderServiceMaterialView Service(string id, double price, int days) => new DepartmentOrderServiceMaterialView
        {
            Service = new DepartmentOrderServiceView { Id = "dsi" + id, ServiceId = id, Code = id, Price = price, WorkingDays = days, IsDiscountAllowed = true }
        };

        private static async Task<OrderCompletionPOCO> NewOrder()
        {
            var order = new OrderCompletionPOCO(new ViewModelOperationParameter { Operation = Operation.Create });
            await order.Initialize("dep");
            return order;
        }

        [Fact]
        public async Task Discount_and_services_make_the_amount_to_pay()
        {
            var order = await NewOrder();
            await order.AddServiceToOrder(Service("A", 333, 2));

            order.SelectedDiscount = new OrderDiscountView { Id = "d15", Type = DiscountTypeEnum.PercentInclude, Value = 15 };
            await order.AddServiceToOrder(Service("B", 200, 1));
            await order.AddServiceToOrder(Service("C", 500, 5));
            await order.AddServiceToOrder(Service("A", 333, 2));

            // A: 333 - 49.95, B: 200 - 30, C: full price; the order is ready with its slowest service.
            Assert.Equal(3, order.OrderServiceItemsSource.Count);
            Assert.Equal(1033, order.Price, 2);
            Assert.Equal(953.05, order.Amount, 2);
            Assert.Equal(79.95, order.DiscountAmount, 2);
            Assert.Equal(5, order.TotalWorkingDays);

            order.RemoveOrderService(order.OrderServiceItemsSource.Single(x => x.ServiceId == "C"));
            Assert.Equal(453.05, order.Amount, 2);
            Assert.Equal(2, order.TotalWorkingDays);

            order.SelectedDiscount = null;
            Assert.Equal(533, order.Amount, 2);
        }

        [Fact]
        public async Task Draft_is_saved_with_its_services_and_answers()
        {
            var order = await NewOrder();
            await order.AddServiceToOrder(Service("A", 333, 2));
            order.PreanalyticsQuestionsItemsSource.Single().Answer = "yes";
            // Another service reloads the preanalytics; the answer given stays.
            await order.AddServiceToOrder(Service("B", 200, 1));

            await order.SaveOrder();

            Assert.False(string.IsNullOrEmpty(_savedOrder.Id));
            Assert.Equal(OrderStatuses.SavedOrder, _savedOrder.Status);
            Assert.Equal(533, _savedOrder.Amount, 2);
            Assert.Equal(new[] { "A", "B" }, _savedServices.Select(x => x.ServiceId));
            Assert.Equal("yes", _savedQuestions.Single().Answer);
        }

        /// <summary>
        /// Interface double: every call goes to one handler with the method name and arguments.
        /// </summary>
        public class Fake<T> : DispatchProxy
        {
            private Func<string, object[], object> _handler;

            public static T Of(Func<string, object[], object> handler)
            {
                var proxy = Create<T, Fake<T>>();
                ((Fake<T>)(object)proxy)._handler = handler;
                return proxy;
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args) => _handler(targetMethod.Name, args);
        }
    }
}
