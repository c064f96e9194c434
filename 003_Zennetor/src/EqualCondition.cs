using System;

namespace Zennetor
{
	
	/**
	 * The EqualCondition is satisfied if the values of two properties are equal.
	 * 
 	 **/
	public class EqualCondition : ICondition, IParametrizable
	{
		//The two properties on which we test
		private Property prop1;
		private Property prop2;
		
		//Counts the number of set parameters
		private int parameterCount;
		
		/**
		 * The standard constructor
		 **/ 
		public EqualCondition(Property prop1, Property prop2)
		{
			// A null argument throws NullReferenceException here.
			if (prop1.GetType() != prop2.GetType())
			{
				throw new Exception("Both properties have to be of same type.");
			}
			
			this.prop1 = prop1;
			this.prop2 = prop2;
			parameterCount = 2;
		}
		
		/**
		 * Constructor that allows for construction via reflection. 
		 **/ 
		public EqualCondition()
		{
			parameterCount = 0;
		}
		
		
		/**
		 * Another means for construction via reflection.
		 **/
		public void AddParameter(InstanceParameter par)
		{
			// Parameters fill prop1 and then prop2. Any parameter after the second is ignored.
			if(parameterCount == 0)
			{
				prop1 = (Property)par.value;
				parameterCount += 1;
			}
			else if(parameterCount == 1)
			{
				prop2 = (Property)par.value;
				parameterCount+=1;
			}
		}
		
		/**
		 * The actual test whether values are equal.
		 **/
		public bool CheckCondition()
		{
			// The condition is false until both properties are set.
			if(parameterCount != 2)
			{
				return false;
			}
			
			// GetValue boxes the values, so they are compared with Equals, not by reference.
			return object.Equals(prop1.GetValue(), prop2.GetValue());
		}
		
	}
}
