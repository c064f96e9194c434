namespace Zennetor
{
    /// <summary>
    /// This action allows you to set the value of a property to a specific
    /// value.
    /// Note that the value of the <strong>property</strong> can only be
    /// changed when the property wraps a basic type, like float, int or bool.
    /// The <strong>value</strong> can be anything according to the specific
    /// property, but it has to the same type.
    /// </summary>
    public class SetPropertyAction : IAction, IParametrizable
    {
        private Property property;
        private object value;

        protected string m_Name;

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public SetPropertyAction(Property property, object value)
        {
            this.property = property;
            this.value = value;
        }

        public SetPropertyAction()
        {
        }

        public void AddParameter(InstanceParameter par)
        {
            // Only a parameter whose type is exactly Property becomes the target. Every other
            // parameter overwrites the value, so the last one received wins.
            if (par.type == typeof(Property))
            {
                this.property = (Property)par.value;
            }
            else
            {
                value = par.value;
            }
        }

        public void Execute()
        {
            // Throws if no Property parameter was ever supplied.
            property.SetValue(this.value);
        }
    }
}
