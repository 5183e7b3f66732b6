namespace NormeRex.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.CurveFits.Data;
    using NormeRex.Data.Xml;
    using Xunit;

    /// <summary>
    /// The fit parameters the protocol property editor's context (PropertyEditorExternalContext, built with the data
    /// hub's switch) offers for a transform's fit method, as its GetFitParameters and transform output variables read them:
    /// CurveFitParameters, from the fit method's name as the context formats the model's
    /// FitMethod.
    /// </summary>
    public class PropertyEditorContextTests
    {
        [Fact]
        public void ABuiltInFitOffersTheParametersOfItsFitInTheFitsOrder()
        {
            var parameters = GetFitParameters(FitMethod.Item4PL, "-");

            Assert.Equal(new[] { "a", "b", "c", "d" }, parameters.Select(p => p.Parameter));
        }

        [Fact]
        public void AUserDefinedEquationOffersItsCoefficientsOnceEachButNotX()
        {
            Assert.Equal(new[] { "a", "b", "c" }, GetFitParameters(FitMethod.UserDefined, "a*x^2+b*x+c+a").Select(p => p.Parameter));
            // An equation that is a whole bracketed reference names no coefficients.
            Assert.Empty(GetFitParameters(FitMethod.UserDefined, "@[Curve 1]"));
        }

        [Fact]
        public void PointToPointOffersNoParameters()
        {
            // Its fit keeps no parameter list (as the splines'): the context's variables list none for it.
            Assert.Empty(GetFitParameters(FitMethod.PointToPoint, "-"));
        }

        private static IEnumerable<FitParameter> GetFitParameters(FitMethod fitMethod, string expression)
        {
            var type = typeof(FitMethod).Assembly.GetType("ImportWizard.CurveFitParameters", true);
            return (IEnumerable<FitParameter>)type.GetMethod("GetFitParameters")
                .Invoke(null, new object[] { string.Format("{0}", fitMethod), expression });
        }
    }
}
