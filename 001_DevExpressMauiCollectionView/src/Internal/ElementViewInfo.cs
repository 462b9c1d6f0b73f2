using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Maui.CollectionView.Internal {
    /// <summary>
    /// What a row that is not an item of the source stands for; its view is bound to this object.
    /// </summary>
    public class ElementViewInfo {
        public ElementViewInfo(object value) {
            Value = value;
        }
        public object Value { get; }
        public virtual string DisplayText => Value?.ToString();
    }

    /// <summary>
    /// The header row of one group of a grouped source. A group made by GroupBy shows its key.
    /// </summary>
    public class GroupItemViewInfo : ElementViewInfo {
        public GroupItemViewInfo(object group, bool isCollapsed) : base(group) {
            IsCollapsed = isCollapsed;
        }
        public bool IsCollapsed { get; }
        public override string DisplayText {
            get {
                var grouping = Value?.GetType().GetInterfaces().FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IGrouping<,>));
                return grouping != null ? grouping.GetProperty(nameof(IGrouping<object, object>.Key)).GetValue(Value)?.ToString() : base.DisplayText;
            }
        }
    }
}
