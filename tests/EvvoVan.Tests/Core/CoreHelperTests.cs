/*
 * Covers small helpers from the core library. Dictionary and list lookups return null or -1 when
 * nothing is found. Locker counts nested locks and skips guarded actions while locked. WeakEvent
 * drops collected subscribers. BindableBase reports only real value changes. ScreenSizeCore picks
 * the value for a screen width, and markup strings convert to property types. The tests also check
 * colour overlay compositing.
 */
using System.Collections.ObjectModel;
using DevExpress.Data.Extensions;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EvvoVan.Tests.Core;

public class CoreHelperTests {
	[Fact]
	public void QueryValuesAndItemPositionsFallBackWhenMissing() {
		IDictionary<string, object> query = new Dictionary<string, object> { ["ID"] = "7" };
		Assert.Equal("7", query.GetValueOrDefault("ID"));
		// A missing key gives the type's default, null here, rather than throwing.
		Assert.Null(CastHelper.GetValueOrDefault<string, object>(query, "PIN"));

		var sizes = new ObservableCollection<string> { "S", "M", "L" };
		Assert.Equal(2, sizes.FindIndex(x => x == "L"));
		Assert.Equal(-1, sizes.FindIndex(x => x == "XL"));
		Assert.Equal(1, new List<string>(sizes).IndexOf(x => x.StartsWith("M")));
	}

	[Fact]
	public void LockerCountsNestedLocks() {
		var locker = new Locker();
		var runs = new List<string>();
		// Each action passed to DoLockedAction runs in order under the lock. The inner call nests,
		// and the lock only opens after the outermost call returns.
		locker.DoLockedAction(() => {
			locker.DoLockedAction(() => runs.Add("inner"));
			// The locker converts to bool as its locked state.
			Assert.True(locker);
			// Skipped because the locker is still held by the outer call.
			locker.DoLockedActionIfNotLocked(() => runs.Add("skipped"));
		}, () => runs.Add("second"));
		Assert.False(locker.IsLocked);
		Assert.Equal(new[] { "inner", "second" }, runs);
	}

	class Listener {
		public int Calls;
		public void OnRaised(object sender, EventArgs e) => Calls++;
	}
	/// <summary>
	/// NoInlining keeps the listener reachable only through the weak event, so the collection below
	/// can free it.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	static WeakReference Subscribe(WeakEvent<EventHandler, EventArgs> weakEvent) {
		var listener = new Listener();
		weakEvent.Add(listener.OnRaised);
		return new WeakReference(listener);
	}

	[Fact]
	public void WeakEventDropsCollectedSubscribers() {
		// Listener and dead are subscribed through WeakEvent. Raise reaches only the live
		// listener, and after Remove a second Raise reaches nothing.
		var weakEvent = new WeakEvent<EventHandler, EventArgs>(100);
		var alive = new Listener();
		weakEvent.Add(alive.OnRaised);
		WeakReference dead = Subscribe(weakEvent);
		GC.Collect();
		weakEvent.Raise(null, EventArgs.Empty);
		Assert.False(dead.IsAlive);
		Assert.Equal(1, alive.Calls);
		weakEvent.Remove(alive.OnRaised);
		weakEvent.Raise(null, EventArgs.Empty);
		Assert.Equal(1, alive.Calls);
	}

	class Model : BindableBase {
		public List<string> Log = new();
		/// <summary>
		/// The callback receives the old and the new value; the first set has a null old value, so
		/// it logs "&gt;a".
		/// </summary>
		public string Name { get => GetValue<string>(); set => SetValue<string>(value, (o, n) => Log.Add($"{o}>{n}")); }
	}
	[Fact]
	public void BindableBaseNotifiesOnlyRealChanges() {
		var model = new Model();
		var changed = new List<string>();
		model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
		model.Name = "a";
		// Setting the same value again raises neither the callback nor PropertyChanged.
		model.Name = "a";
		model.Name = "b";
		Assert.Equal(new[] { ">a", "a>b" }, model.Log);
		Assert.Equal(new[] { "Name", "Name" }, changed);
	}

	[Fact]
	public void ScreenSizeFallsBackToTheNearestSmallerSetValue() {
		object unset = BindableProperty.UnsetValue;
		// The last four numbers are the width breakpoints. The first value after size is returned
		// when no size value is set.
		object Pick(double size, object xs, object s, object m, object l, object xl) => ON.ScreenSizeCore(size, unset, xs, s, m, l, xl, 360, 400, 600, 840);
		Assert.Equal("m", Pick(500, "xs", "s", "m", "l", "xl"));
		Assert.Equal("xl", Pick(900, "xs", "s", "m", "l", "xl"));
		// 700 falls in the l band. l and m are unset, so the nearest smaller set value, s, is
		// used.
		Assert.Equal("s", Pick(700, unset, "s", unset, unset, unset));
		// With nothing set below the band, the nearest larger set value is taken.
		Assert.Equal("l", Pick(100, unset, unset, unset, "l", unset));
		Assert.Same(unset, Pick(500, unset, unset, unset, unset, unset));
	}

	[Fact]
	public void MarkupValuesConvertToThePropertyType() {
		Assert.Equal(12.5, ConvertHelper.ConvertToXamlType("12.5", typeof(double), out _));
		Assert.Equal(Colors.Red, ConvertHelper.ConvertToXamlType("Red", typeof(Color), out _));
		Assert.Equal(StackOrientation.Vertical, ConvertHelper.ConvertToXamlType("Vertical", typeof(StackOrientation), out _));
		// An unconvertible string gives null and hands the exception back through the out
		// parameter rather than throwing.
		Assert.Null(ConvertHelper.ConvertToXamlType("wide", typeof(double), out Exception ex));
		Assert.NotNull(ex);
	}

	[Fact]
	public void OverlayCompositesAStateLayerOverTheColor() {
		// White at 12% alpha composited over black gives channels of 0 × 0.88 + 1 × 0.12 = 0.12
		// and stays fully opaque.
		Color pressed = Colors.Black.Overlay(Colors.White.OverrideAlpha(0.12));
		Assert.Equal(0.12f, pressed.Red, 3);
		Assert.Equal(1f, pressed.Alpha, 3);
		// An opaque overlay replaces the base colour entirely.
		Assert.Equal(Colors.Blue, Colors.Black.Overlay(Colors.Blue));
	}
}
