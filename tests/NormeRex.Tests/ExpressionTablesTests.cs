namespace NormeRex.Tests
{
    using System;
    using System.Linq;
    using System.Xml.Linq;
    using NormeRex.Data;
    using NormeRex.Data.Report;
    using NormeRex.Data.Xml;
    using Xunit;

    public class ExpressionTablesTests
    {
        private static readonly XNamespace Ns = "http://www.normerex.com/matrixtransformanalysis";

        [Fact]
        public void ProtocolTablesAreWrittenWhereTheValidatorReadsThemAndReadBack()
        {
            var protocol = new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "M1", Name = "Counts", Type = RawMatrixType.Endpoint } },
                EvaluationTables = new[]
                {
                    new EvaluationTable
                    {
                        Id = "Evaluations1",
                        Evaluation = new[] { new EvaluationTableEvaluation { MatrixId = "M1", Expression = "Mean(M1)", Description = "Mean" } },
                    },
                },
                ValidationTables = new[]
                {
                    new ValidationTable
                    {
                        Id = "Validations1",
                        Condition = new[] { new ValidationTableCondition { MatrixId = "M1", Type = ValidationType.MatrixValidation, Expression = "Max(M1) < 10", Description = "Ceiling" } },
                    },
                },
            };

            var xml = protocol.SerializeToString();

            var document = XDocument.Parse(xml);
            Assert.Equal("M1", (string)document.Root.Element(Ns + "EvaluationTables").Element(Ns + "Table").Element(Ns + "Evaluation").Attribute("MatrixId"));
            Assert.Equal("Validations1", (string)document.Root.Element(Ns + "ValidationTables").Element(Ns + "Table").Attribute("Id"));
            Assert.Null(document.Root.Element(Ns + "AdviceTables"));

            var read = ModelSerializer.DeserializeString<MatrixTransformAnalysis>(xml);
            var evaluation = Assert.Single(Assert.Single(read.EvaluationTables).Evaluation);
            Assert.Equal(("M1", "Mean(M1)", "Mean"), (evaluation.MatrixId, evaluation.Expression, evaluation.Description));
            var table = Assert.Single(read.ValidationTables);
            var condition = (ITableCondition)Assert.Single(table.Condition);
            Assert.Equal((ValidationType.MatrixValidation, "Max(M1) < 10", "Ceiling"), (condition.Type, condition.Expression, condition.Description));
            Assert.Equal("Ceiling", Assert.Single(table.Expressions).Description);
            Assert.Null(read.AdviceTables);
        }

        [Fact]
        public void InsertingATransformRenumbersTheMatricesTheTablesRead()
        {
            Transform MakeTransform(string outputId) => new Transform
            {
                Matrices = new TransformMatrices { Input = new InputMatrix[0], Output = new[] { new OutputMatrix { Id = outputId, Name = outputId } } },
            };
            var model = new MatrixTransformAnalysis
            {
                Matrices = new MatrixSettings[0],
                // Calc1 and Calc2 were there; the new transform was put in at position 1.
                Transforms = new MatrixTransformAnalysisTransforms { Transform = new[] { MakeTransform("Calc1"), MakeTransform("New"), MakeTransform("Calc2") } },
                EvaluationTables = new[] { new EvaluationTable { Id = "E", Evaluation = new[] { new EvaluationTableEvaluation { MatrixId = "Calc2" } } } },
                ValidationTables = new[] { new ValidationTable { Id = "V", Condition = new[] { new ValidationTableCondition { MatrixId = "Calc1" } } } },
                AdviceTables = new[] { new AdviceTable { Id = "A", Condition = new[] { new AdviceTableCondition { MatrixId = "Calc2" }, new AdviceTableCondition { MatrixId = "New" } } } },
            };

            var type = typeof(MatrixTransformAnalysis).Assembly.GetType("NormeRex.MatrixTransform.EditorControl.TransformMatrixCorrector", true);
            var corrector = Activator.CreateInstance(type, model);
            type.GetMethod("Correct").Invoke(corrector, new object[] { 1 });

            Assert.Equal(new[] { "Calc1", "Calc2", "Calc3" }, model.Transforms.Transform.Select(t => t.Matrices.Output[0].Id));
            // Calc2 became Calc3 and the new output took Calc2; the item moved to Calc3 is not moved again.
            Assert.Equal("Calc3", model.EvaluationTables[0].Evaluation[0].MatrixId);
            Assert.Equal("Calc1", model.ValidationTables[0].Condition[0].MatrixId);
            Assert.Equal(new[] { "Calc3", "Calc2" }, model.AdviceTables[0].Condition.Select(c => c.MatrixId));
        }
    }
}
