using System;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// An event whose handlers hold their targets weakly: a subscriber that is collected simply
    /// stops being called. Handlers on static methods are kept.
    /// </summary>
    public class WeakEvent<THandler, TArgs> where THandler : Delegate {
        readonly int purgeThreshold;
        readonly List<(WeakReference Target, MethodInfo Method)> handlers = new List<(WeakReference, MethodInfo)>();

        /// <summary>
        /// Dead handlers are dropped on each raise, and also on an Add once the list has reached
        /// purgeThreshold entries, so a never-raised event does not grow without bound.
        /// </summary>
        public WeakEvent(int purgeThreshold) {
            this.purgeThreshold = purgeThreshold;
        }

        public void Add(THandler? handler) {
            if(handler == null) return;
            if(handlers.Count >= purgeThreshold)
                handlers.RemoveAll(x => x.Target != null && !x.Target.IsAlive);
            foreach(Delegate d in handler.GetInvocationList())
                handlers.Add((d.Target == null ? null : new WeakReference(d.Target), d.Method));
        }
        public void Remove(THandler? handler) {
            if(handler == null) return;
            foreach(Delegate d in handler.GetInvocationList()) {
                int index = handlers.FindIndex(x => x.Method == d.Method && (x.Target == null ? d.Target == null : x.Target.Target == d.Target));
                if(index >= 0) handlers.RemoveAt(index);
            }
        }
        /// <summary>
        /// Handlers run in subscription order; one added or removed by a handler takes effect from
        /// the next raise.
        /// </summary>
        public void Raise(object? sender, TArgs args) {
            handlers.RemoveAll(x => x.Target != null && !x.Target.IsAlive);
            foreach(var (targetReference, method) in handlers.ToArray()) {
                object target = targetReference?.Target;
                if(targetReference != null && target == null) continue;
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, new object[] { sender, args }, null);
            }
        }
    }
}
