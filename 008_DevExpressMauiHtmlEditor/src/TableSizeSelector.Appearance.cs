/*
 * Nested Appearance constructor keeps its owning TableSizeSelector.
 */
namespace DevExpress.Maui.HtmlEditor {
	public partial class TableSizeSelector {
		protected partial class Appearance {
			public Appearance(TableSizeSelector owner) : base(owner) {
				this.owner = owner;
			}
		}
	}
}
