using BradeLia.Maths.Units;

namespace Rules.Model
{
    /// <summary>
    /// The end of a size condition: with TO the condition runs from its start size up to Size;
    /// with ONLY it names the start size alone and Size stays empty.
    /// </summary>
    public class Condition
    {
        public ConditionOperators Operator { get; set; }
        public Length Size { get; set; }

        public Condition() { }

        public Condition(ConditionOperators conditionOperator, Length size)
        {
            Operator = conditionOperator;
            Size = size;
        }

        public Condition Clone()
        {
            return new Condition(Operator, Size?.Clone() as Length);
        }
    }
}
