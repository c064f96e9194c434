/*
 * Checks the five comparison conditions, each built by reflection from its class name. Each gets
 * two Property operands wrapped as InstanceParameters, and CheckCondition is called once after the
 * first operand and again after the second. Operands are compared in the order given, so
 * GreaterCondition with 3 then 2 tests 3 > 2.
 */
using System;
using Xunit;
using Zennetor;

namespace Lingolu.Tests
{
    public class ConditionTests
    {
        private static InstanceParameter Operand(float value, bool asInt)
        {
            // The int cast truncates, which changes nothing here because every value in the data
            // is whole.
            Property property = asInt ? new IntProperty { Value = (int)value } : new FloatProperty { Value = value };
            return new InstanceParameter { type = typeof(Property), value = property };
        }

        [Theory]
        [InlineData("GreaterCondition", 2, 2, false, false)]
        [InlineData("GreaterCondition", 3, 2, true, true)]
        [InlineData("GreaterEqualCondition", 2, 2, false, true)]
        [InlineData("GreaterEqualCondition", 1, 2, true, false)]
        [InlineData("LessCondition", 2, 2, false, false)]
        [InlineData("LessCondition", 1, 2, true, true)]
        [InlineData("LessEqualCondition", 2, 2, false, true)]
        [InlineData("LessEqualCondition", 3, 2, true, false)]
        [InlineData("EqualCondition", 2, 2, false, true)]
        public void ComparesTwoPropertyValues(string className, float a, float b, bool asInt, bool expected)
        {
            // The type is looked up as "Zennetor." plus the name in ICondition's assembly. A wrong
            // name yields null, and CreateInstance then throws.
            ICondition condition = (ICondition)Activator.CreateInstance(typeof(ICondition).Assembly.GetType("Zennetor." + className));
            condition.AddParameter(Operand(a, asInt));
            // Not ready until both operands are given.
            Assert.False(condition.CheckCondition());

            condition.AddParameter(Operand(b, asInt));
            Assert.Equal(expected, condition.CheckCondition());
        }
    }
}
