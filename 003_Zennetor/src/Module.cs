/*
 * Base for per-object behaviors. It holds a name, an active flag, the owning Dynob given by
 * Register, and a list of first-seen parameters. Subclasses override the lifecycle hooks. When an
 * AddParameter override also calls AddInitialParameter, Reset can replay those values. Finish
 * deactivates the module and runs the optional finish action.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Zennetor.Graphics;

namespace Zennetor
{
	public class Module : IParametrizable
	{
		
        private bool active = true;

		protected string m_Name;	
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		private IAction finishAction;
		public IAction FinishAction
		{
			get{ return finishAction; }
			set{ finishAction = value; }
		}

		public bool Active
		{
			get{ return active; }
			set { active = value; }
		}

		protected List<InstanceParameter> m_initialParameterList = new List<InstanceParameter>();

		protected Dynob dynob;

		public virtual void AddParameter(InstanceParameter parameter){
		}
		
		public virtual void Update(float time){
		}
		
		public virtual void Initialize(){	
		}
		
		public virtual void OnStart(){
		}
		
		public virtual void OnEnd(){
		}	
		
		/// <summary>
		/// Reset replays each stored parameter through the subclass's AddParameter, in the order
		/// first recorded.
		/// </summary>
		public virtual void Reset()
		{
			for (int index = 0; index < m_initialParameterList.Count; index++)
			{
				AddParameter(m_initialParameterList[index]);
			}
		}

		/// <summary>
		/// Only the first value per name is kept. If Active arrives as true and later as false,
		/// Reset sets it back to true.
		/// </summary>
		protected void AddInitialParameter(InstanceParameter parameter)
		{
			bool paramExist = false;
			for (int index = 0; index < m_initialParameterList.Count; index++)
			{
				if (m_initialParameterList[index].name == parameter.name)
				{
					paramExist = true;
					break;
				}
			}
			if (!paramExist)
			{
				m_initialParameterList.Add(parameter);
			}
		}

		public void Register(Dynob dynob)
		{
			this.dynob = dynob;
		}

		public void Finish()
		{
			// The flag is cleared before the action runs, so the action already sees the module as
			// inactive.
			active = false;
			if (finishAction != null)
			{
				finishAction.Execute();
			}
		}
		
		public virtual void Draw(GraphicsDeviceManager graphics, Camera camera){			
		}
		

	}
}
