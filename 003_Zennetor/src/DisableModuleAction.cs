/*
 * Switches one Module off when Execute runs. The constructor or AddParameter supplies the module,
 * and one of them must run before Execute.
 */
namespace Zennetor
{
    public class DisableModuleAction : IAction, IParametrizable
    {
        // The module to disable
        Module module;

        // Name of the action
        protected string m_Name;

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public DisableModuleAction(Module module)
        {
            this.module = module;
        }

        public DisableModuleAction()
        { }

        public void AddParameter(InstanceParameter par)
        {
            // The last parameter added wins; a value that is not a Module makes this cast throw.
            module = (Module)par.value;
        }

        public void Execute()
        {
            module.Active = false;
        }
    }
}
