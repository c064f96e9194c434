/*
 * Turns one XML element into a typed parameter value and can later overwrite that value from text.
 * GetParameter reads the type, name and value attributes. It then either resolves the value as a
 * named member of the given dynob (property, module, modifier, trigger, action or condition) or
 * parses it as a literal. A ParameterArray element recurses into its children with the same dynob.
 * SetValueByString reuses the stored typeString to parse new text for literal types only.
 */
using System;
using System.Xml.Linq;

using Microsoft.Xna.Framework;

namespace Zennetor
{
    /// <summary>
    /// As a struct, copies are independent: SetValueByString changes only the variable it is called
    /// on.
    /// </summary>
    public struct InstanceParameter
    {
        public Type type;
        public string typeString;
        public string name;
        public object value;

        public static InstanceParameter GetParameter(XElement node, Dynob dynob)
        {
            InstanceParameter result = new InstanceParameter();

            // The type attribute is required and throws if it is missing. Type.GetType returns
            // null for types outside the Zennetor namespace, such as float.
            string typeString = node.Attribute("type").Value;
            result.typeString = typeString;
            result.type = Type.GetType("Zennetor." + typeString);

            XAttribute nameAttribute =
                node.Attribute("name");
            if (nameAttribute != null)
            {
                result.name = nameAttribute.Value;
            }

            // Stays null when the value attribute is absent, which makes the float, int and bool
            // parses below throw.
            string valueString = null;

            XAttribute valueAttribute =
                node.Attribute("value");
            if (valueAttribute != null)
            {
                valueString = valueAttribute.Value;
            }

            // A type string that matches no case leaves value null, just as a missing name
            // attribute leaves name null.
            switch (typeString)
            {
                case "Property":
                    result.value = dynob.GetPropertyByName(valueString);
                    break;
                case "Module":
                    result.value = dynob.GetModuleByName(valueString);
                    break;
                case "Modifier":
                    result.value = dynob.GetModifierByName(valueString);
                    break;
                case "Trigger":
                    result.value = dynob.GetTriggerByName(valueString);
                    break;
                case "Action":
                    result.value = dynob.ActionList[valueString];
                    break;
                case "Condition":
                    result.value = dynob.ConditionList[valueString];
                    break;
                case "Vector2":
                    result.value = valueString.ParseVector2();
                    break;
                case "Vector3":
                    result.value = valueString.ParseVector3();
                    break;
                case "Vector4":
                    result.value = valueString.ParseVector4();
                    break;
                case "Quaternion":
                    // Three comma-separated numbers are read as Euler angles in radians, with X as
                    // pitch, Y as yaw and Z as roll, so 0,1.57,0 is roughly a quarter turn of yaw;
                    // any other count goes to ParseQuaternion.
                    if(valueString.Split(',').Length == 3)
                    {
                        Vector3 v = valueString.ParseVector3();
                        result.value =
                            Quaternion.CreateFromYawPitchRoll(v.Y, v.X, v.Z);
                    }
                    else
                    {
                        result.value = valueString.ParseQuaternion();
                    }
                    break;
                case "float":
                    // Parsed with the invariant culture, so 1.5 reads the same on any locale; the
                    // int and bool parses below use the current culture.
                    result.value = float.Parse(valueString,
                        System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    break;
                case "int":
                    result.value = int.Parse(valueString);
                    break;
                case "bool":
                    result.value = bool.Parse(valueString);
                    break;
                case "string":
                    result.value = valueString;
                    break;
                case "Texture2D":
                    // Only the texture name is stored here; nothing is loaded.
                    result.value = valueString;
                    break;
                case "ParameterArray":
                    ParameterArray parameter = new ParameterArray();
                    // Each child element becomes one list entry, in document order, resolved
                    // against the same dynob.
                    foreach(XElement sub in node.Elements())
                    {
                        parameter.List.Add(InstanceParameter.GetParameter(sub, dynob));
                    }
                    result.value = parameter;
                    break;
            }

            return result;
        }

        /// <summary>
        /// this can be used, if you want to pass in a string parameter,
        /// for example if you receive a trigger parameter.
        /// </summary>
        public bool SetValueByString(string value)
        {
            // The result is true when parsing failed and false otherwise.
            bool failed = false;

            // Any exception from parsing is caught and reported as failure; value keeps its old
            // content, because the assignment never happens.
            try
            {
                // Reference types such as Property or Module match no case, so their value is left
                // as it is and false is returned.
                switch (typeString)
                {
                    case "Vector2":
                        this.value = value.ParseVector2();
                        break;
                    case "Vector3":
                        this.value = value.ParseVector3();
                        break;
                    case "Vector4":
                        this.value = value.ParseVector4();
                        break;
                    case "Quaternion":
                        // Unlike GetParameter, this accepts only three or four components; any
                        // other count fails without changing the value.
                        if(value.Split(',').Length == 3)
                        {
                            Vector3 v = value.ParseVector3();
                            this.value =
                                    Quaternion.CreateFromYawPitchRoll(v.Y, v.X, v.Z);
                        }
                        else if(value.Split(',').Length == 4)
                        {
                            this.value = value.ParseQuaternion();
                        }
                        else
                        {
                            failed = true;
                        }
                        break;
                    case "float":
                        this.value = float.Parse(value,
                            System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                        break;
                    case "int":
                        this.value = int.Parse(value);
                        break;
                    case "bool":
                        this.value = bool.Parse(value);
                        break;
                    case "string":
                        this.value = value;
                        break;
                    case "Texture2D":
                        this.value = value;
                        break;
                }
            }
            catch
            {
                failed = true;
            }

            return failed;
        }
    }
}
