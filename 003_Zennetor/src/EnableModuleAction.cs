/*
 * An action that switches one module on when it runs. The module comes from the constructor or
 * from AddParameter, which takes the value of any parameter whatever its name.
 */
namespace Zennetor
{
    public class EnableModuleAction : IAction, IParametrizable
    {
        private Module module;

        protected string m_Name;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public EnableModuleAction(Module module)
        {
            this.module = module;
        }

        public EnableModuleAction()
        {
        }

        public void AddParameter(InstanceParameter par)
        {
            module = (Module)par.value;
        }

        public void Execute()
        {
            // Execute needs a module, supplied either by the constructor or by AddParameter.
            module.Active = true;
        }
    }
}
