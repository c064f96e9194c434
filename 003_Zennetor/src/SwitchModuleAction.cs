/*
 * An action that passes activity from one module to another. Both modules come from the
 * constructor or from AddParameter, which reads only the names "switchOn" and "switchOff" and
 * ignores any others.
 */
namespace Zennetor
{
    public class SwitchModuleAction : IAction, IParametrizable
    {
        private Module switchOffModule;
        private Module switchOnModule;

        protected string m_Name;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public SwitchModuleAction(Module switchOffModule, Module switchOnModule)
        {
            this.switchOffModule = switchOffModule; 
            this.switchOnModule = switchOnModule;
        }

        public SwitchModuleAction()
        {
        }

        public void AddParameter(InstanceParameter par)
        {
            switch (par.name)
            {
                case "switchOn":
                    switchOnModule = (Module)par.value;
                    break;
                case "switchOff":
                    switchOffModule = (Module)par.value;
                    break;
            }

        }

        public void Execute()
        {
            // The off module is switched first, so if both fields hold the same module, it ends up
            // active.
            switchOffModule.Active = false;
            switchOnModule.Active = true;
        }
    }
}
