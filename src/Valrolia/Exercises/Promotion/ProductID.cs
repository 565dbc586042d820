namespace Valrolia.Exercises.Promotion
{
    /// <summary>
    /// The promotion products, in the order of PromotionExercise.productPrefabs. Correct is the
    /// product that counts as placed right.
    /// </summary>
    public enum ProductID
    {
        WhineGlasses,
        Plates,
        Correct = WhineGlasses
    }

    /// <summary>Which way a product faces; only Correct shows its front.</summary>
    public enum ProductRotationState
    {
        Correct,
        TwistedLeft,
        TwistedBack,
        TwistedRight
    }

    public static class ProductRotationStateExtensions
    {
        /// <summary>The next quarter turn, from TwistedRight back to Correct.</summary>
        public static ProductRotationState Next(this ProductRotationState state)
        {
            return (ProductRotationState)(((int)state + 1) % 4);
        }
    }
}
