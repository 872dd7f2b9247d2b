using BradeLia.Maths.Units;

namespace Rules.Model
{
    /// <summary>
    /// One size condition of a rule: it applies from Size (the start size) to the end given by
    /// Condition. Derived conditions add what is placed for the sizes they cover.
    /// </summary>
    public abstract class RulesCondition
    {
        public Length Size { get; set; }
        public Condition Condition { get; set; } = new Condition();

        public RulesCondition() { }

        public RulesCondition(Length size, Condition condition)
        {
            Size = size;
            Condition = condition;
        }

        public abstract RulesCondition Clone();
    }
}
