/*
 * Advances a float property of its object on each update by elapsed time times the object's
 * "rotationSpeed" value. The target comes from the "Rotation" parameter, or from a lookup in
 * Initialize that replaces it when a name was given.
 */
namespace Zennetor
{
	public class FloatModifier : Modifier
	{
		private FloatProperty m_speed;
		private FloatProperty m_property;
		private string m_propertyName;
		private float m_lastTime;

		public override void Update(float time)
		{
			// prevent extreme speed after pausing!
			float delta = time - m_lastTime;
			
			// Gaps over 100 count as zero, so the value does not jump. Because m_lastTime starts
			// at 0, the first call also lands here unless time is at most 100. With delta 16 and
			// speed 0.01, the value grows by 0.16.
			if (delta > 100) {
				delta = 0;
			}
			
			m_lastTime = time;
			m_property.Value += delta * m_speed.Value;
		}
		
		#region member functions
		public FloatModifier(string propName)
		{
			m_propertyName = propName;
		}
		
		public FloatModifier()
		{
			m_propertyName = null;
		}
		
		public FloatModifier(FloatModifier original)
			: base(original)
		{
			m_propertyName = original.m_propertyName;
			m_property = original.m_property;
			m_speed = original.m_speed;
		}
		
		public override Modifier Clone()
		{
			return new FloatModifier(this);
		}
			
		public override void Initialize()
		{
			base.Initialize();
			m_speed = (FloatProperty)dynob.GetPropertyByName("rotationSpeed");
			
			if (m_propertyName != null)
			{
				m_property = (FloatProperty)dynob.GetPropertyByName(m_propertyName);
			}
		}
		
		public override void AddParameter(InstanceParameter parameter)
		{
			switch(parameter.name)
			{
			case "Rotation":
				m_property = (FloatProperty)parameter.value;
				break;
			case "Active":
				Active = (bool)parameter.value;
				AddInitialParameter(parameter);
				break;
			}
		}
		#endregion
	}
}
