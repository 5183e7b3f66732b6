/*
 * Evaluates an observation by running its XPath expression against a measurement's XML and parsing
 * the matched node's text as a number. Every outcome is a one-element sequence holding either a
 * success with the value or a failure with a message. A failure is returned when XML is
 * unsupported, no node matches, the text does not parse, or an exception occurs, and only the
 * exception case is logged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Logging;
using NormeRex.QualityControl;

namespace Charts
{
    internal class XPathObservationEvaluator : IObservationEvaluator
    {
        private readonly ILog log;

        public XPathObservationEvaluator(ILog logger)
        {
            // Checked at construction so the catch block can always log.
            if (logger == null) throw new ArgumentNullException("logger");
            log = logger;
        }

        private ILog Logger { get { return log; } }

        public IEnumerable<MeasurementResult> Evaluate(
            IQualityMeasurement measurement, ObservationSettings settings)
        {
            // Returning here means GetXml is never called for measurements without XML support.
            if (!measurement.IsXmlSupported) return Failure(measurement, "This measurement file does not support XPath expressions.");

            try
            {
                var xmlnsResolvedXpathExpression = EvaluateXPath(measurement.GetXml(), settings.Expression);
                // Null means no node matched; control falls through to the generic failure at the
                // end without logging.
                if (xmlnsResolvedXpathExpression != null)
                {
                    // Float with AllowThousands accepts surrounding whitespace, a sign, an
                    // exponent and group commas, so "1,234.5" gives 1234.5 and "2.5E3" gives 2500.
                    double value;
                    // Parsing uses the invariant culture, so the XML must use a period as the
                    // decimal separator.
                    if (double.TryParse(xmlnsResolvedXpathExpression, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                        return Success(measurement, value, settings);

                    // Reached when the node text is not a number under these rules, for example an
                    // element with no content, whose text is empty.
                    return Failure(measurement, "Failed to parse value: " + xmlnsResolvedXpathExpression + ".");
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading the XML, loading it or selecting the node is logged
                // with the expression and file name, and then turned into a failure result instead
                // of being rethrown.
                Logger.Error(string.Concat("Failed to evaluate XPath expression:\"", settings.Expression, "\" for file:", measurement.Name, "."), ex);
            }

            return Failure(measurement, "Failed to evaluate XPath expression.");
        }

        private IEnumerable<MeasurementResult> Success(IQualityMeasurement measurement, double evaluation, ObservationSettings settings)
        {
            return new[] { MeasurementResult.Success(measurement, evaluation) };
        }

        private IEnumerable<MeasurementResult> Failure(IQualityMeasurement measurement, string errorMessage)
        {
            return new[] { MeasurementResult.Failure(measurement, errorMessage) };
        }
        /// <summary>
        /// Loads the XML into a fresh document and returns the inner text of the first node that
        /// matches the expression, or null when none matches.
        /// </summary>
        private static string EvaluateXPath(string xml, string expression)
        {
            var document = new XmlDocument();
            // A null resolver stops the document from fetching external resources such as DTDs or
            // entities while loading.
            document.XmlResolver = null;
            document.LoadXml(xml);
            // No namespace manager is passed, so an expression that uses a namespace prefix
            // throws, and the caller then logs it as a failure.
            var node = document.SelectSingleNode(expression);
            if (node == null)
                return null;

            // InnerText joins the text of all descendants, and for an attribute node it is the
            // attribute's value.
            return node.InnerText;
        }
    }
}
