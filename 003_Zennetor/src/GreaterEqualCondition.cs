namespace Zennetor
{
    /// <summary>
    /// Returns true when the value of p1 is greater equal the value of p2.
    /// Note that both properties can only be properties that wrap basic types,
    /// like float, int and bool. Furthermore both have to be of the same type.
    /// </summary>
    public class GreaterEqualCondition : ICondition, IParametrizable
    {
        /// <summary>
        /// Both fields stay null until two parameters arrive, through the constructor or through
        /// AddParameter.
        /// </summary>
        private Property prop1;
        private Property prop2;

        private int parameterCount;

        public GreaterEqualCondition(Property prop1, Property prop2)
        {
            // Throws immediately if either argument is null.
            if (prop1.GetType() != prop2.GetType())
            {
                throw new System.Exception(
                    "Both properties have to be of same type."
                );
            }

            this.prop1 = prop1;
            this.prop2 = prop2;

            this.parameterCount = 2;
        }

        public GreaterEqualCondition()
        {
            this.parameterCount = 0;
        }

        public void AddParameter(InstanceParameter par)
        {
            // Parameters fill prop1 and then prop2 in arrival order. Any third or later parameter
            // is silently ignored.
            if (this.parameterCount == 0)
            {
                this.prop1 = (Property)par.value;
                this.parameterCount += 1;
            }
            else if (this.parameterCount == 1)
            {
                this.prop2 = (Property)par.value;
                this.parameterCount += 1;
            }
        }

        public bool CheckCondition()
        {
            // Check if number of parameter set is valid
            if (this.parameterCount != 2)
            {
                // A condition that is only partly configured evaluates to false instead of
                // throwing.
                return false;
            }

            // Only float and int values are compared, and the type of prop1 decides the cast. Any
            // other type, such as bool, yields false.
            if (this.prop1.GetValue() is float == true)
            {
                return (float)this.prop1.GetValue() >= (float)this.prop2.GetValue();
            }
            else if (this.prop1.GetValue() is int == true)
            {
                return (int)this.prop1.GetValue() >= (int)this.prop2.GetValue();
            }

            return false;
        }
    }
}
