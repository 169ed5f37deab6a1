/*
 * Lets BinaryFormatter build only the types that the operate and acquisition-setting files hold:
 * this library's types, the instrument data model's, and lists, arrays, enums, strings and
 * primitives of them. Any other type named in a file stops the read with a SerializationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CTG_Cytometer_RDC;

namespace BelriZa
{
    internal sealed class CTG_SettingFileBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Type " + typeName + " is not allowed in this file.");
            }
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                return type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(IsAllowed);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string)
                || type.Assembly == typeof(CTG_SettingFileBinder).Assembly || type.Assembly == typeof(CytometerInfo).Assembly;
        }
    }
}
