/*
 * Switches one Modifier off when Execute runs. The target comes from the constructor or from
 * AddParameter, and Execute throws if neither has set it.
 */
namespace Zennetor
{
    public class DisableModifierAction : IAction, IParametrizable
    {
        // The modifier to disable
        Modifier modifier;

        // Name of the action
        protected string m_Name;

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public DisableModifierAction(Modifier modifier)
        {
            this.modifier = modifier;
        }

        public DisableModifierAction()
        { }

        public void AddParameter(InstanceParameter par)
        {
            // Each call replaces the target, so the last parameter wins; a non-Modifier value
            // makes the cast throw.
            modifier = (Modifier)par.value;
        }

        public void Execute()
        {
            modifier.Active = false;
        }
    }
}
