/*
 * Action invokers that hold the delegate directly, keeping its target object alive until ClearCore
 * drops it. The generic form casts the parameter to T and passes it on; the non-generic form
 * ignores the parameter.
 */
using DevExpress.Maui.Core.Internal;
using System;

namespace DevExpress.Maui.Core.Internal {
    public abstract class StrongReferenceActionInvokerBase : ActionInvokerBase {
        public StrongReferenceActionInvokerBase(object target, Delegate action)
            : base(target) {
            ActionToInvoke = action;
        }

        protected Delegate ActionToInvoke { get; private set; }
        /// <summary>
        /// Reads the stored delegate, so it is available only until ClearCore clears it.
        /// </summary>
        protected override string MethodName { get { return ActionToInvoke.Method.Name; } }

        protected override void ClearCore() {
            ActionToInvoke = null;
        }
    }

    public class StrongReferenceActionInvoker<T> : StrongReferenceActionInvokerBase {
        public StrongReferenceActionInvoker(object target, Action<T> action)
            : base(target, action) {
        }

        /// <summary>
        /// A parameter that is not a T makes the cast throw an InvalidCastException.
        /// </summary>
        protected override void Execute(object parameter) {
            ((Action<T>)ActionToInvoke)((T)parameter);
        }
    }

    public class StrongReferenceActionInvoker : StrongReferenceActionInvokerBase {
        public StrongReferenceActionInvoker(object target, Action action)
            : base(target, action) {
        }

        protected override void Execute(object parameter) {
            ((Action)ActionToInvoke)();
        }
    }
}
