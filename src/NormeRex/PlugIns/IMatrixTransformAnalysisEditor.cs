/*
 * Defines the editing operations on a matrix transform analysis: adding and removing transforms,
 * evaluation, validation and advice tables, advice conditions and reports. Items are addressed by
 * index, and reports can also be addressed by type.
 */
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Provides an interface to the editable parts of the matrix transform analysis.
    /// </summary>
    public interface IMatrixTransformAnalysisEditor
    {
        void AddTransform(ClassName className, int insertPosition);

        void RemoveTransform(int removePosition);

        void AddEvaluationTable();

        void RemoveEvaluationTable(int removePosition);

        void AddValidationTable();

        void RemoveValidationTable(int index);

        void AddAdviceTable();

        void RemoveAdviceTable(int index);

        void AddAdviceCondition(int adviceTableIndex);

        void RemoveAdviceCondition(int tableIndex, int removedConditionIndex);

        /// <summary>
        /// The constraint requires T to derive from ReportItemBase and have a parameterless
        /// constructor, so an implementation can create the report with new T().
        /// </summary>
        void AddReport<T>() where T : ReportItemBase, new();

        bool ContainsReport<T>();

        void RemoveReport(int removePosition);

        void RemoveReport<T>();
    }
}
