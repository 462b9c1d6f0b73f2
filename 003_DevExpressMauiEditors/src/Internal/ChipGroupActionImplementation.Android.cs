/*
 * Bridges the native chip group's layout callback back to the MAUI ChipGroup element. As a Java
 * object implementing IChipGroupAction, it can be handed to the native view, and each layout
 * change becomes a platform size-changed notification on the element, run through its own locker.
 */
using System;
using DevExpress.Android.Editors;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using Android.Content;
using DevExpress.Maui.Core.Android.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Handlers;

namespace DevExpress.Maui.Editors.Internal {
	internal class ChipGroupActionImplementation: Java.Lang.Object, IChipGroupAction {
		ChipGroup chipGroup;
		Locker layoutLocker = new Locker();

		public ChipGroupActionImplementation(ChipGroup chipGroup) {
			this.chipGroup = chipGroup;
		}
		public void OnLayoutChanged() =>
			layoutLocker.DoLockedActionIfNotLocked(() => global::DevExpress.Maui.Core.Internal.MauiReflection.VisualElement.PlatformSizeChanged(chipGroup));
	}
}
