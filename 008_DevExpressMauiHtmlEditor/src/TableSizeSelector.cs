/*
 * Draws a grid of bordered cells and lets the user pick a table size by tapping or dragging,
 * exposing the choice as SelectedRowCount and SelectedColumnCount. The constructor and MeasureCore
 * call EnsureGrid, which fills or reuses the child DXBorder cells row by row and records one size
 * entry per row in RowSizes. InvalidateGrid clears that list so the next measure rebuilds it. Tap
 * and pan handlers turn a point into a row and column count of at least 1, recolor the cells and
 * then write both counts back under selectionLocker. Appearance resolves each cell color from the
 * color properties, falling back to theme defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.HtmlEditor {
	public partial class TableSizeSelector : DXViewBase {
		static readonly BPRegistrar<TableSizeSelector> BP = new BPRegistrar<TableSizeSelector>();

		/// <summary>
		/// Changing either max count clears RowSizes, so the next measure rebuilds the cell grid at
		/// the new size.
		/// </summary>
		public static readonly BindableProperty MaxRowCountProperty = BP.Create<int>("MaxRowCount", 10,
			(s, _, x) => s.OnRowCountChanged(x));

		public static readonly BindableProperty MaxColumnCountProperty = BP.Create<int>("MaxColumnCount", 10,
			(s, _, x) => s.OnColumnCountChanged(x));

		public static readonly BindableProperty SelectedRowCountProperty = BP.Create<int>("SelectedRowCount", 0,
			(s, _, x) => s.OnSelectedRowCountChanged(x));

		public static readonly BindableProperty SelectedColumnCountProperty = BP.Create<int>("SelectedColumnCount", 0,
			(s, _, x) => s.OnSelectedColumnCountChanged(x));

		/// <summary>
		/// The four color properties only recolor existing cells; a null value makes Appearance
		/// fall back to its theme default.
		/// </summary>
		public static readonly BindableProperty ItemBackgroundColorProperty = BP.Create<Color>("ItemBackgroundColor", null,
			(s, _, x) => s.UpdateCurrentSelection());

		public static readonly BindableProperty ItemBorderColorProperty = BP.Create<Color>("ItemBorderColor", null,
			(s, _, x) => s.UpdateCurrentSelection());

		public static readonly BindableProperty SelectedItemBackgroundColorProperty = BP.Create<Color>("SelectedItemBackgroundColor", null,
			(s, _, x) => s.UpdateCurrentSelection());

		public static readonly BindableProperty SelectedItemBorderColorProperty = BP.Create<Color>("SelectedItemBorderColor", null,
			(s, _, x) => s.UpdateCurrentSelection());

		/// <summary>
		/// Spacing, size, thickness and corner properties clear RowSizes and request a new measure
		/// instead of restyling cells in place.
		/// </summary>
		public static readonly BindableProperty ItemSpacingProperty = BP.Create<double>("ItemSpacing", 6.0,
			(s, _, x) => s.InvalidateGrid());

		public static readonly BindableProperty ItemWidthProperty = BP.Create<double>("ItemWidth", 32.0,
			(s, _, x) => s.InvalidateGrid());

		public static readonly BindableProperty ItemHeightProperty = BP.Create<double>("ItemHeight", 32.0,
			(s, _, x) => s.InvalidateGrid());

		public static readonly BindableProperty ItemBorderThicknessProperty = BP.Create<Thickness>("ItemBorderThickness", new Thickness(1),
			(s, _, x) => s.InvalidateGrid());

		public static readonly BindableProperty SelectedItemBorderThicknessProperty = BP.Create<Thickness>("SelectedItemBorderThickness", new Thickness(3),
			(s, _, x) => s.InvalidateGrid());

		public static readonly BindableProperty ItemCornerRadiusProperty = BP.Create<CornerRadius>("ItemCornerRadius", new CornerRadius(2),
			(s, _, x) => s.InvalidateGrid());

		public static readonly BindableProperty SelectedItemCornerRadiusProperty = BP.Create<CornerRadius>("SelectedItemCornerRadius", new CornerRadius(2),
			(s, _, x) => s.InvalidateGrid());

		protected internal override bool UserInteractionEnabled {
			get { return true; }
		}

		public int MaxRowCount {
			get { return (int)GetValue(MaxRowCountProperty); }
			set { SetValue(MaxRowCountProperty, value); }
		}
		public int MaxColumnCount {
			get { return (int)GetValue(MaxColumnCountProperty); }
			set { SetValue(MaxColumnCountProperty, value); }
		}
		public int SelectedRowCount {
			get { return (int)GetValue(SelectedRowCountProperty); }
			set { SetValue(SelectedRowCountProperty, value); }
		}
		public int SelectedColumnCount {
			get { return (int)GetValue(SelectedColumnCountProperty); }
			set { SetValue(SelectedColumnCountProperty, value); }
		}

		public double ItemSpacing {
			get { return (double)GetValue(ItemSpacingProperty); }
			set { SetValue(ItemSpacingProperty, value); }
		}
		public double ItemWidth {
			get { return (double)GetValue(ItemWidthProperty); }
			set { SetValue(ItemWidthProperty, value); }
		}
		public double ItemHeight {
			get { return (double)GetValue(ItemHeightProperty); }
			set { SetValue(ItemHeightProperty, value); }
		}

		public Color ItemBackgroundColor {
			get { return (Color)GetValue(ItemBackgroundColorProperty); }
			set { SetValue(ItemBackgroundColorProperty, value); }
		}

		public Color ItemBorderColor {
			get { return (Color)GetValue(ItemBorderColorProperty); }
			set { SetValue(ItemBorderColorProperty, value); }
		}

		public Thickness ItemBorderThickness {
			get { return (Thickness)GetValue(ItemBorderThicknessProperty); }
			set { SetValue(ItemBorderThicknessProperty, value); }
		}

		public CornerRadius ItemCornerRadius {
			get { return (CornerRadius)GetValue(ItemCornerRadiusProperty); }
			set { SetValue(ItemCornerRadiusProperty, value); }
		}

		public Color SelectedItemBackgroundColor {
			get { return (Color)GetValue(SelectedItemBackgroundColorProperty); }
			set { SetValue(SelectedItemBackgroundColorProperty, value); }
		}

		public Color SelectedItemBorderColor {
			get { return (Color)GetValue(SelectedItemBorderColorProperty); }
			set { SetValue(SelectedItemBorderColorProperty, value); }
		}

		public Thickness SelectedItemBorderThickness {
			get { return (Thickness)GetValue(SelectedItemBorderThicknessProperty); }
			set { SetValue(SelectedItemBorderThicknessProperty, value); }
		}

		public CornerRadius SelectedItemCornerRadius {
			get { return (CornerRadius)GetValue(SelectedItemCornerRadiusProperty); }
			set { SetValue(SelectedItemCornerRadiusProperty, value); }
		}

		/// <summary>
		/// Hides the base property with a cast to the nested Appearance type, whose instance comes
		/// from CreateActualAppearance.
		/// </summary>
		new Appearance ActualAppearance { get { return (Appearance)base.ActualAppearance; } }

		/// <summary>
		/// One entry per row, built by EnsureGrid; an empty list signals that the grid must be
		/// rebuilt before layout.
		/// </summary>
		readonly List<DXStackLayout.DXSize> RowSizes = new List<DXStackLayout.DXSize>();
		/// <summary>
		/// Held while a gesture writes the selection back, so the SelectedRowCount and
		/// SelectedColumnCount callbacks skip the repaint already done.
		/// </summary>
		Locker selectionLocker = new Locker();
		/// <summary>
		/// Position of the last tap press; pan translations are added to it, and pans are ignored
		/// until a tap has set it.
		/// </summary>
		Microsoft.Maui.Graphics.Point? tapPoint;
		Microsoft.Maui.Graphics.Point? actualPanPoint;

		public TableSizeSelector() {
			EnsureGrid();

			TapPressed += OnTapPressed;
			Pan += OnPan;

			// An orientation change rebuilds the grid on the next measure.
			ON.OrientationChanged<TableSizeSelector>(this, x => InvalidateGrid());
		}
		/// <summary>
		/// Returns at once while RowSizes is filled. Otherwise walks MaxRowCount × MaxColumnCount
		/// cells in row-major order, reusing existing children by index and creating
		/// input-transparent borders only when they run out. Each row's desired width spans all
		/// MaxColumnCount cells, e.g. 10 × 32 + 9 × 6 = 374 with the defaults. Surplus children
		/// stay in the collection but are hidden, so shrinking from 10×10 to 5×5 hides 75 cells.
		/// </summary>
		void EnsureGrid() {
			if(RowSizes.Count > 0)
				return;
			int reusedCells = 0;

			for(int i = 0; i < MaxRowCount; i++) {
				for(int j = 0; j < MaxColumnCount; j++) {
					bool isNewCell = false;
					DXBorder border = null;

					if(reusedCells < VisualChildrenCore.Count) {
						border = (DXBorder)VisualChildrenCore[reusedCells];
						border.IsVisible = true;
					}
					else {
						border = new DXBorder() { InputTransparent = true };
						isNewCell = true;
					}
					reusedCells++;

					UpdateCell(border, IsSelected(i, j));
					if(isNewCell)
						VisualChildrenCore.Add(border);
				}

				RowSizes.Add(new DXStackLayout.DXSize(
					new Size(-1, -1),
					new Size(double.MaxValue, double.MaxValue),
					new Size(ItemWidth * MaxColumnCount + ItemSpacing * (MaxColumnCount - 1), ItemHeight)
				));
			}

			for(int i = VisualChildrenCore.Count - 1; i >= reusedCells; i--)
				VisualChildrenCore[i].IsVisible = false;
		}
		/// <summary>
		/// Clearing RowSizes only marks the grid dirty; the rebuild happens in EnsureGrid on the
		/// next MeasureCore.
		/// </summary>
		void InvalidateGrid() {
			RowSizes.Clear();
			InvalidateMeasure(false);
		}
		/// <summary>
		/// Colors come from Appearance, which resolves property-or-default; thickness and corner
		/// radius come from the selected or normal properties.
		/// </summary>
		void UpdateCell(DXBorder cell, bool isSelected) {
			Color color = isSelected ? ActualAppearance.SelectedCellColor : ActualAppearance.CellColor;
			Color borderColor = isSelected ? ActualAppearance.SelectedCellBorderColor : ActualAppearance.CellBorderColor;

			cell.ColorTo(borderColor, color, 100);
			cell.BorderThickness = isSelected ? SelectedItemBorderThickness : ItemBorderThickness;
			cell.CornerRadius = isSelected ? SelectedItemCornerRadius : ItemCornerRadius;
		}

		/// <summary>
		/// Cells are recolored first, then the counts are written under the locker, so the property
		/// callbacks don't repaint a second time.
		/// </summary>
		void OnTapPressed(object sender, DXTapEventArgs e) {
			tapPoint = e.Position;

			int row = GetRow(tapPoint.Value);
			int column = GetColumn(tapPoint.Value);
			UpdateCurrentSelection(row, column);
			UpdateSelectionValue(row, column);
		}
		/// <summary>
		/// Running sets the pan point to the tap position plus the translation; Canceled clears it
		/// and stops. Any other status keeps the previous point and applies it again.
		/// </summary>
		void OnPan(object sender, Core.Internal.DXPanEventArgs e) {
			if(tapPoint == null)
				return;

			if(e.StatusType == GestureStatus.Running)
				actualPanPoint = new Microsoft.Maui.Graphics.Point(tapPoint.Value.X + e.Translation.X, tapPoint.Value.Y + e.Translation.Y);
			else if(e.StatusType == GestureStatus.Canceled)
				actualPanPoint = null;
			if(actualPanPoint == null)
				return;

			int row = GetRow(actualPanPoint.Value);
			int column = GetColumn(actualPanPoint.Value);
			UpdateCurrentSelection(row, column);
			UpdateSelectionValue(row, column);
		}
		/// <summary>
		/// Converts y into a row count using a pitch of ItemHeight + ItemSpacing, clamped to
		/// 1..MaxRowCount, after capping y at Bounds.Height. With defaults the pitch is 38, so y =
		/// 50 gives ceil(1.32) = 2 rows, and y = 0 still yields 1.
		/// </summary>
		int GetRow(Microsoft.Maui.Graphics.Point point) {
			double y = point.Y > Bounds.Height ? Bounds.Height : point.Y;
			int res = Math.Min((int)Math.Ceiling(y / (ItemHeight + ItemSpacing)), MaxRowCount);
			return res >= 1 ? res : 1;
		}
		/// <summary>
		/// Like GetRow, but also caps at the number of columns that fit in Bounds.Width. With width
		/// 200 and defaults, floor(206 / 38) = 5 columns fit; x = 120 gives ceil(3.16) = 4.
		/// </summary>
		int GetColumn(Microsoft.Maui.Graphics.Point point) {
			double x = point.X > Bounds.Width ? Bounds.Width : point.X;
			int visibleColumns = Math.Min((int)Math.Floor((Bounds.Width + ItemSpacing) / (ItemWidth + ItemSpacing)), MaxColumnCount);
			int res = Math.Min((int)Math.Ceiling(x / (ItemWidth + ItemSpacing)), visibleColumns);
			return res >= 1 ? res : 1;
		}
		/// <summary>
		/// SetValueFromRenderer is reached through MauiReflection; while the locker is held, both
		/// change callbacks return early.
		/// </summary>
		void UpdateSelectionValue(int row, int column) {
			selectionLocker.DoLockedAction(() => {
				MauiReflection.Element.SetValueFromRenderer(this, SelectedRowCountProperty, row);
				MauiReflection.Element.SetValueFromRenderer(this, SelectedColumnCountProperty, column);
			});
		}
		void UpdateCurrentSelection() {
			UpdateCurrentSelection(SelectedRowCount, SelectedColumnCount);
		}
		/// <summary>
		/// Index i maps back to row-major position: i / MaxColumnCount is the row and i %
		/// MaxColumnCount the column, the same order EnsureGrid used. A cell is selected when both
		/// indices fall below the given counts, so (2, 3) highlights the top-left 2×3 block. Hidden
		/// cells are skipped.
		/// </summary>
		void UpdateCurrentSelection(int row, int column) {
			for(var i = 0; i < VisualChildrenCore.Count; i++) {
				DXBorder border = (DXBorder)VisualChildrenCore[i];
				if(!border.IsVisible)
					continue;

				int xIndex = i / MaxColumnCount;
				int yIndex = i % MaxColumnCount;

				bool isSelected = xIndex < row && yIndex < column;

				UpdateCell(border, isSelected);
			}
		}
		/// <summary>
		/// Same rule as UpdateCurrentSelection, but against the stored properties; EnsureGrid uses
		/// it while styling cells.
		/// </summary>
		bool IsSelected(int row, int column) {
			return row < SelectedRowCount && column < SelectedColumnCount;
		}
		void OnRowCountChanged(int x) {
			InvalidateGrid();
		}
		void OnColumnCountChanged(int x) {
			InvalidateGrid();
		}
		/// <summary>
		/// Outside a gesture, setting either count repaints from the stored values.
		/// </summary>
		void OnSelectedRowCountChanged(int x) {
			if(selectionLocker.IsLocked)
				return;
			UpdateCurrentSelection(SelectedRowCount, SelectedColumnCount);
		}
		void OnSelectedColumnCountChanged(int x) {
			if(selectionLocker.IsLocked)
				return;
			UpdateCurrentSelection(SelectedRowCount, SelectedColumnCount);
		}

		/// <summary>
		/// Desired width counts only the columns that fit the available width, never less than one
		/// cell; height always covers all MaxRowCount rows. For width 200 with defaults, 5 columns
		/// fit, giving 5 × 32 + 4 × 6 = 184; ten rows give 374.
		/// </summary>
		protected override Size MeasureCore(Size s) {
			EnsureGrid();

			double marginWidth = 0;
			double marginHeight = 0;

			Size measuredSize = DXStackLayout.Measure(s, ItemSpacing,
				VisualChildrenCore, MeasureChild);

			measuredSize.Width += marginWidth;
			measuredSize.Height += marginHeight;

			int actualColumnCount = MaxColumnCount;
			// An unconstrained width keeps all MaxColumnCount columns.
			if(s.Width != double.PositiveInfinity)
				actualColumnCount = Math.Min((int)Math.Floor((s.Width + ItemSpacing) / (ItemWidth + ItemSpacing)), MaxColumnCount);
			measuredSize.Width = Math.Max(ItemWidth * actualColumnCount + (actualColumnCount - 1) * ItemSpacing, ItemWidth + marginWidth);
			measuredSize.Height = Math.Max(ItemHeight * MaxRowCount + (MaxRowCount - 1) * ItemSpacing, ItemHeight + marginHeight);

			return measuredSize;
		}
		protected override void ArrangeCore(Microsoft.Maui.Graphics.Rect bounds) {
			_ = bounds.X;
			_ = bounds.Y;
			double width = bounds.Width;
			_ = bounds.Height;
				
			// Uses the same column-fit formula as MeasureCore and GetColumn, applied to the
			// arranged width.
			int actualColumnCountNotFixed = (int)Math.Floor((width + ItemSpacing) / (ItemWidth + ItemSpacing));
			int actualColumnCount = Math.Min(actualColumnCountNotFixed, MaxColumnCount);
							
			DXStackLayout.ArrangeInverse(LayoutItemAlignment.Start, bounds,
				RowSizes, ItemSpacing,
				(rowIndex, rowBounds) => {
						
					// A row's children start at rowIndex × MaxColumnCount in the row-major child
					// list; only the first actualColumnCount are arranged, so columns that don't
					// fit get no bounds.
					var rowChildren = VisualChildrenCore.Skip(rowIndex * MaxColumnCount).Take(actualColumnCount).ToList();
					var rowSizes = rowChildren.Select(it =>
						new DXStackLayout.DXSize(GetSizeRequest(it), GetMaxSizeRequest(it),
							new Size(ItemWidth, ItemHeight))).ToList();

					DXStackLayout.Arrange(LayoutItemAlignment.Start, rowBounds, rowSizes, ItemSpacing,
						(i, r) => {
							ArrangeChild(rowChildren[i], r);
					});
				});
		}

		protected override DXViewBaseCore.Appearance CreateActualAppearance() {
			return new Appearance(this);
		}
		/// <summary>
		/// Theme scheme colors become the fallbacks Appearance uses when a color property is null.
		/// </summary>
		protected override void UpdateAppearanceDefaultValues() {
			base.UpdateAppearanceDefaultValues();
			ActualAppearance.DefaultBackgroundColor = Colors.Transparent;
			ActualAppearance.DefaultCellColor = ThemeManager.Theme.Scheme.SurfaceContainerHighest;
			ActualAppearance.DefaultCellBorderColor = ThemeManager.Theme.Scheme.OutlineVariant;
			ActualAppearance.DefaultSelectedCellColor = ThemeManager.Theme.Scheme.PrimaryContainer;
			ActualAppearance.DefaultSelectionBorderColor = ThemeManager.Theme.Scheme.Primary;
		}
		protected partial class Appearance : DXViewBaseCore.Appearance {
			TableSizeSelector owner;

			public Color DefaultCellColor { get; set; }
			public Color DefaultCellBorderColor { get; set; }
			public Color DefaultSelectedCellColor { get; set; }
			public Color DefaultSelectionBorderColor { get; set; }

			/// <summary>
			/// Each resolved color prefers the owner's property and falls back to the theme default
			/// when that property is null.
			/// </summary>
			public Color CellColor { get { return Owner.ItemBackgroundColor ?? DefaultCellColor; } }
			public Color CellBorderColor { get { return Owner.ItemBorderColor ?? DefaultCellBorderColor; } }
			public Color SelectedCellColor { get { return Owner.SelectedItemBackgroundColor ?? DefaultSelectedCellColor; } }
			public Color SelectedCellBorderColor { get { return Owner.SelectedItemBorderColor ?? DefaultSelectionBorderColor; } }
			protected TableSizeSelector Owner { get { return this.owner; } }
		}
	}
}
