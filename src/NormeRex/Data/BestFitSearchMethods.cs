/*
 * Supplies the fixed list of curve-fit models offered to a best-fit search, each as a Method that
 * pairs a FactoryName with a DisplayName. GetMethods builds a fresh array of ten new Method
 * objects on every call. A caller can therefore change or reorder its copy without affecting what
 * other callers receive.
 */
namespace NormeRex.Data
{
    using NormeRex.Data.Xml;

    public static class BestFitSearchMethods
    {
        public static Method[] GetMethods()
        {
            return new[]
            {
                new Method
                {
                    // FactoryName is the identifier form, with no spaces or hyphens, and
                    // DisplayName is the readable form. They match for single-word models such as
                    // "Power" but differ for "LinearRegression" and "MichaelisMenten".
                    FactoryName = "4PL",
                    DisplayName = "4PL"
                },
                new Method
                {
                    FactoryName = "5PL",
                    DisplayName = "5PL"
                },
                new Method
                {
                    FactoryName = "LinearRegression",
                    DisplayName = "Linear Regression"
                },
                new Method
                {
                    FactoryName = "QuadraticRegression",
                    DisplayName = "Quadratic Regression"
                },
                new Method
                {
                    FactoryName = "CubicRegression",
                    DisplayName = "Cubic Regression"
                },
                new Method
                {
                    FactoryName = "QuarticRegression",
                    DisplayName = "Quartic Regression"
                },
                new Method
                {
                    FactoryName = "QuinticRegression",
                    DisplayName = "Quintic Regression"
                },
                new Method
                {
                    FactoryName = "MichaelisMenten",
                    DisplayName = "Michaelis-Menten"
                },
                new Method
                {
                    FactoryName = "Exponential",
                    DisplayName = "Exponential"
                },
                new Method
                {
                    FactoryName = "Power",
                    DisplayName = "Power"
                },
            };
        }
    }
}
