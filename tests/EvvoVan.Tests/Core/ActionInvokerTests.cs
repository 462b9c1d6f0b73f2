/*
 * Compares the weak and strong action invokers. The weak one holds its target only weakly: after a
 * collection it stops invoking and Invoke returns false. The strong one keeps its closure alive
 * until Clear is called.
 */
using System.Runtime.CompilerServices;
using DevExpress.Maui.Core.Internal;

namespace EvvoVan.Tests.Core;

public class ActionInvokerTests {
	class Owner {
		public int Calls;
		public void Count(Owner owner) => owner.Calls++;
	}

	/// <summary>
	/// NoInlining keeps the owner local inside this frame, so nothing in the test method roots it
	/// once the call returns.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static (ActionInvokerBase, WeakReference) CreateWeak() {
		var owner = new Owner();
		// Owner.Count takes the target as its argument; the invoker passes the target it holds.
		var invoker = new WeakReferenceActionInvoker<Owner>(owner, owner.Count);
		Assert.True(invoker.Invoke());
		Assert.Equal(1, owner.Calls);
		return (invoker, new WeakReference(owner));
	}

	[Fact]
	public void WeakInvokerDoesNotKeepItsTargetAlive() {
		var (invoker, owner) = CreateWeak();
		GC.Collect();
		GC.WaitForPendingFinalizers();
		Assert.False(owner.IsAlive);
		// With the target collected, Invoke reports false instead of running.
		Assert.False(invoker.Invoke());
	}

	[Fact]
	public void StrongInvokerKeepsItsClosureUntilCleared() {
		var owner = new Owner();
		var log = new List<int>();
		ActionInvokerBase invoker = CreateStrong(log, owner);
		GC.Collect();
		Assert.True(invoker.Invoke());
		Assert.Equal(new[] { 1 }, log);
		invoker.Clear();
		Assert.False(invoker.Invoke());
		Assert.Single(log);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	static ActionInvokerBase CreateStrong(List<int> log, Owner owner) {
		int step = 1;
		return new StrongReferenceActionInvoker<Owner>(owner, o => log.Add(step));
	}
}
