/*
 * Action invokers that keep only the delegate's MethodInfo and a weak reference to its target.
 * Registering an action this way does not keep the target object alive. On each Execute the target
 * is looked up again and the method is invoked by reflection. Nothing happens if the target has
 * been collected. ClearCore clears both the method and the reference.
 */
using DevExpress.Maui.Core.Internal;
using System;
using System.Reflection;

namespace DevExpress.Maui.Core.Internal {
    public abstract class WeakReferenceActionInvokerBase : ActionInvokerBase {
        public WeakReferenceActionInvokerBase(object target, Delegate action)
            : base(target) {
            // Only the method and target are kept, never the delegate itself, so no strong path to
            // the target remains.
            ActionMethod = action.Method;
            ActionTargetReference = new WeakReference(action.Target);
        }

        protected MethodInfo ActionMethod { get; private set; }
        protected WeakReference ActionTargetReference { get; private set; }
        protected override string MethodName { get { return ActionMethod.Name; } }

        protected override void ClearCore() {
            ActionTargetReference = null;
            ActionMethod = null;
        }
    }

    public class WeakReferenceActionInvoker<T> : WeakReferenceActionInvokerBase {
        public WeakReferenceActionInvoker(object target, Action<T> action)
            : base(target, action) {
        }

        protected override void Execute(object parameter) {
            MethodInfo method = ActionMethod;
            // The target is read once into a local, which holds it strongly for the whole call
            // even if a collection happens meanwhile.
            object target = ActionTargetReference.Target;
            if(method != null && target != null) {
                // The parameter is cast to T before going into the argument array, so a wrong type
                // fails at the cast, not inside reflection.
                method.Invoke(target, new object[] { (T)parameter });
            }
        }
    }

    public class WeakReferenceActionInvoker : WeakReferenceActionInvokerBase {
        public WeakReferenceActionInvoker(object target, Action action)
            : base(target, action) {
        }

        protected override void Execute(object parameter) {
            MethodInfo method = ActionMethod;
            object target = ActionTargetReference.Target;
            if(method != null && target != null) {
                // Null is passed as the argument array because the action takes no parameters.
                method.Invoke(target, null);
            }
        }
    }
}
