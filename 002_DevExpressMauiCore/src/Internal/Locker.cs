using System;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// Counts nested locks, so an inner Unlock leaves the outer lock held.
    /// </summary>
    public class Locker {
        int lockCount;

        public bool IsLocked => lockCount > 0;

        public void Lock() {
            lockCount++;
        }
        public void Unlock() {
            lockCount--;
        }
        /// <summary>
        /// Runs the actions in order while locked; the lock is released even if one throws.
        /// </summary>
        public void DoLockedAction(params Action[] actions) {
            Lock();
            try {
                foreach(Action action in actions)
                    action();
            } finally {
                Unlock();
            }
        }
        public void DoLockedActionIfNotLocked(Action action) {
            if(IsLocked) return;
            DoLockedAction(action);
        }

        public static implicit operator bool(Locker locker) => locker.IsLocked;
    }
}
