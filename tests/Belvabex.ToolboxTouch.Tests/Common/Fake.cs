using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Tests.Common
{
    /// <summary>
    /// A hand-written fake for the wide app interfaces (session, dialogs, navigation, the fleet
    /// service) the rules under test take in their constructors: each call is recorded by method
    /// name; a method given an answer returns it (wrapped in a Task where the method is async),
    /// any other returns its type's default (a completed Task for async methods).
    /// </summary>
    public class Fake : DispatchProxy
    {
        private Dictionary<string, Func<object[], object>> answers;

        public List<string> Calls { get; } = new List<string>();

        public static T Of<T>(params (string method, Func<object[], object> answer)[] answers) where T : class
        {
            var proxy = Create<T, Fake>();
            var fake = (Fake)(object)proxy;
            fake.answers = new Dictionary<string, Func<object[], object>>();
            foreach (var (method, answer) in answers)
                fake.answers[method] = answer;
            return proxy;
        }

        public static List<string> CallsOf(object proxy) => ((Fake)proxy).Calls;

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Calls.Add(targetMethod.Name);
            var returnType = targetMethod.ReturnType;
            var resultType = returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>)
                ? returnType.GetGenericArguments()[0]
                : null;

            object value;
            if (answers.TryGetValue(targetMethod.Name, out var answer))
                value = answer(args);
            else if (returnType == typeof(Task))
                return Task.CompletedTask;
            else
            {
                var type = resultType ?? returnType;
                value = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }

            if (resultType != null && !(value is Task))
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(resultType).Invoke(null, new[] { value });
            return value;
        }
    }
}
