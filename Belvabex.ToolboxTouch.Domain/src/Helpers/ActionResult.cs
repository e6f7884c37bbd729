/*
 * Result wrapper for operations that may fail. A result starts as a success with an empty message
 * list. The extension methods flip Success and append messages, returning the same instance for
 * chaining. TrySet runs an async getter and either stores its value or turns any exception into
 * messages plus a failed state, without rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    public class ActionResult
    {
        /// <summary>
        /// Protected, so only derived types such as ActionResult&lt;T&gt; are constructed; every
        /// new result counts as a success until SetToFail is called.
        /// </summary>
        protected ActionResult()
        {
            this.ErrorMessages = new List<string>();
            this.Success = true;
        }
        public bool Success { get; set; }
        public List<string> ErrorMessages { get; set; }
    }

    public class ActionResult<T> : ActionResult
    {
        public static ActionResult<T> Create()
        {
            return new ActionResult<T>();
        }

        public ActionResult() : base()
        {
        }
        public T Result { get; set; }
    }

    public static class ActionResultExtensions
    {
        public static ActionResult SetToSuccess(this ActionResult self)
        {
            self.Success = true;

            return self;
        }

        public static ActionResult SetToFail(this ActionResult self)
        {
            self.Success = false;

            return self;
        }

        public static bool IsSuccess(this ActionResult self)
        {
            return self.Success;
        }

        public static bool IsFailure(this ActionResult self)
        {
            return !self.Success;
        }

        public static ActionResult AddMessage(this ActionResult self, string message)
        {
            self.ErrorMessages.Add(message);

            return self;
        }

        /// <summary>
        /// A successful getter writes Result and leaves Success untouched, so a failure recorded by
        /// an earlier call is kept. On an exception, Result keeps whatever it held before.
        /// </summary>
        public async static Task<ActionResult<T>> TrySet<T>(this ActionResult<T> self, Func<Task<T>> getter)
        {
            try
            {
                self.Result = await getter();
            }
            catch (Exception ex)
            {
                self.AddExceptionMessage(ex);
                self.SetToFail();                
            }

            return self;
        }

        /// <summary>
        /// Adds the message and then one level of InnerException, so a chain of three exceptions
        /// yields two messages.
        /// </summary>
        public static ActionResult AddExceptionMessage(this ActionResult self, Exception ex)
        {
            self.AddMessage(ex.Message);

            if(ex.InnerException != null)
            {
                self.AddMessage(ex.InnerException.Message);
            }

            return self;
        }
    }    
}
