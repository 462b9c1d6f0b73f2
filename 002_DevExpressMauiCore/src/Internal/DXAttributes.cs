using System;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// Documents the type of the parameter a command property passes to its command.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DXCommandParameterTypeAttribute : Attribute {
        public DXCommandParameterTypeAttribute(Type parameterType) {
            ParameterType = parameterType;
        }
        public Type ParameterType { get; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Names the bindable property field behind a public CLR property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DXPublicPropertyAttribute : Attribute {
        public DXPublicPropertyAttribute(string propertyName) {
            PropertyName = propertyName;
        }
        public string PropertyName { get; }
    }
}
