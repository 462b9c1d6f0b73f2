using System;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// An action registered on behalf of a target object. The target is held weakly: once it is
    /// collected, Invoke clears the invoker and reports it as dead.
    /// </summary>
    public abstract class ActionInvokerBase {
        readonly WeakReference targetReference;
        bool isCleared;

        protected ActionInvokerBase(object target) {
            targetReference = new WeakReference(target);
        }

        public object Target => targetReference.Target;
        protected abstract string MethodName { get; }

        /// <summary>
        /// Runs the action with the target as its parameter; returns false, without running it,
        /// once the target is gone or the invoker was cleared.
        /// </summary>
        public bool Invoke() {
            object target = Target;
            if(isCleared || target == null) {
                Clear();
                return false;
            }
            Execute(target);
            return true;
        }
        public void Clear() {
            if(isCleared) return;
            isCleared = true;
            ClearCore();
        }
        public override string ToString() {
            return isCleared ? "(cleared)" : MethodName;
        }

        protected abstract void Execute(object parameter);
        protected abstract void ClearCore();
    }
}
