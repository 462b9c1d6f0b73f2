/*
 * Maps the editor's check-state and layout enums onto the Android check editor's values and
 * gravity flags, as extension and static helpers used by the check-edit handler. Check values
 * convert in both directions, while positions and text alignments convert only toward the native
 * side. Unrecognized enum values throw instead of falling back to a default.
 */
using DevExpress.Android.Editors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using GravityFlags = Android.Views.GravityFlags;

namespace DevExpress.Maui.Editors.Internal {
	internal static class ValueConverters {
		/// <summary>
		/// A null value means the indeterminate state, so a three-state bool round-trips through
		/// the native enum.
		/// </summary>
		public static DXCheckEditValue ToCheckEditValue(this bool? value) {
			if(value == null)
				return DXCheckEditValue.Indeterminate;
			return value == false ? DXCheckEditValue.Unchecked : DXCheckEditValue.Checked;
		}
		/// <summary>
		/// Any native value other than Checked or Unchecked, including Indeterminate, maps back to
		/// null.
		/// </summary>
		public static bool? ToNullableBool(this DXCheckEditValue value) {
			if(value == DXCheckEditValue.Checked)
				return true;
			if(value == DXCheckEditValue.Unchecked)
				return false;
			return null;
		}
		public static DXCheckBoxPosition ToNative(this CheckBoxPosition value) {
			switch(value) {
				case CheckBoxPosition.Start: return DXCheckBoxPosition.Start;
				case CheckBoxPosition.End: return DXCheckBoxPosition.End;
				case CheckBoxPosition.Top: return DXCheckBoxPosition.Top;
				case CheckBoxPosition.Bottom: return DXCheckBoxPosition.Bottom;
				default:
				throw new System.ArgumentOutOfRangeException(nameof(value), $"The specified value is not supported.");
			}
		}
		/// <summary>
		/// Side positions (Start, End) fix the horizontal gravity to Start and take the vertical
		/// gravity from the alignment, while Top and Bottom fix vertical to Top and take horizontal
		/// from it; for example, End with Center gives Start | CenterVertical.
		/// </summary>
		public static GravityFlags GetCheckboxGravity(CheckBoxPosition position, TextAlignment alignment) {
			switch(position) {
				case CheckBoxPosition.Start:
				case CheckBoxPosition.End:
				return GravityFlags.Start | alignment.GetVerticalGravity(nameof(alignment));
				case CheckBoxPosition.Top:
				case CheckBoxPosition.Bottom:
				return GravityFlags.Top | alignment.GetHorizontalGravity(nameof(alignment));
				default:
					throw new System.ComponentModel.InvalidEnumArgumentException($"The specified '{nameof(position)}' value is not supported.");
			}
		}
		/// <summary>
		/// Combines the two axes into one flag set, e.g. Center horizontal and End vertical give
		/// CenterHorizontal | Bottom.
		/// </summary>
		public static GravityFlags GetGravity(TextAlignment horizontalAlignment, TextAlignment verticalAlignment) {
			return horizontalAlignment.GetHorizontalGravity(nameof(horizontalAlignment)) | verticalAlignment.GetVerticalGravity(nameof(verticalAlignment));
		}
		/// <summary>
		/// The parameter name is passed in only so the exception message names the caller's
		/// argument.
		/// </summary>
		static GravityFlags GetHorizontalGravity(this TextAlignment alignment, string parameterName) {
			switch(alignment) {
				case TextAlignment.Start: return GravityFlags.Start;
				case TextAlignment.Center: return GravityFlags.CenterHorizontal;
				case TextAlignment.End: return GravityFlags.End;
				default:
					throw new System.ComponentModel.InvalidEnumArgumentException($"The specified '{parameterName}' value is not supported.");
			}
		}
		/// <summary>
		/// On the vertical axis, Start means Top and End means Bottom.
		/// </summary>
		static GravityFlags GetVerticalGravity(this TextAlignment alignment, string parameterName) {
			switch(alignment) {
				case TextAlignment.Start: return GravityFlags.Top;
				case TextAlignment.Center: return GravityFlags.CenterVertical;
				case TextAlignment.End: return GravityFlags.Bottom;
				default:
					throw new System.ComponentModel.InvalidEnumArgumentException($"The specified '{parameterName}' value is not supported.");
			}
		}
	}
}
