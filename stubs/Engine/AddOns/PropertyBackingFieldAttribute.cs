// Stand-in for Candlelight's PropertyBackingField attribute: marks a serialized field as the backing field of a property (inspector only, no effect here).
using System;

namespace Candlelight
{
    [AttributeUsage(AttributeTargets.Field)]
    public class PropertyBackingFieldAttribute : Attribute
    {
        public PropertyBackingFieldAttribute(string propertyName) { }

        public PropertyBackingFieldAttribute(string propertyName, Type attributeType, params object[] attributeArgs) { }
    }
}
