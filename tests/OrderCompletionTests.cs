using System.Reflection;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// The order editor's jobs (D1–D6) are tested through the program in OrderJobsTests; what is left
    /// here is the interface double other fake-based tests still use.
    /// </summary>
    public class OrderCompletionTests
    {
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
