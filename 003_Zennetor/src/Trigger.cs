/*
 * Pairs one condition with a list of actions. CheckCondition evaluates the condition and, when it
 * holds, runs every action in the order they were added. A trigger with Repeat off sets IsDead
 * after it first fires. The class only sets that flag; Reset clears it. SetCondition must be
 * called before CheckCondition.
 */
using System.Collections.Generic;

namespace Zennetor
{
    public class Trigger
    {
        private List<IAction> actions = new List<IAction>();
        private ICondition condition;
        protected string name;
        protected bool repeat;
        private bool isDead;

        public string Name 
        {
            get { return name; }
            set { name = value; }
        }


        public void AddAction(IAction action)
        {
            actions.Add(action);
        }

        public void SetCondition(ICondition condition)
        {
            this.condition = condition;
        }

        public bool Repeat
        {
            get { return repeat; }
            set { repeat = value; }
        }

        public bool IsDead
        {
            get { return isDead; }
            set { isDead = value; }
        }

        public Trigger()
        {
            isDead = false;
            repeat = false;
        }



        public void Execute()
        {
            // Actions run in the order they were added, one after another.
            foreach (IAction action in actions)
            {
                action.Execute();
            }
        }


        public bool CheckCondition(float time)
        {

            // The time argument is not passed on; only the condition decides.
            if (condition.CheckCondition())
            {
                Execute();
                if(repeat == false)
                {
                    isDead = true;

                }  
                // Returns true each time the trigger fires, including the firing that marks it
                // dead.
                return true;
            }
            return false;

        }

        public void Reset()
        {
            isDead = false;
        }
    }
}
