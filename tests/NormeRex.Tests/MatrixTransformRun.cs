namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using NormeRex.AnalysisPlugins.MatrixTransform;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.IO;
    using NormeRex.Macro.Desktop;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Interfaces;
    using NormeRex.PlugIns.IO;
    using NormeRex.PlugIns.Logging;
    using NormeRex.PlugIns.Packages;
    using NormeRex.Scripting.Events;
    using static NormeRex.Tests.AnswerFakes;

    /// <summary>
    /// Runs a protocol through the MatrixTransform plug-in as the Analysis program does: AnalysisPlugInProxy loads
    /// it by its id, gives it the protocol and the run details file and builds its report. The errors logged and the
    /// notices shown go to the list given.
    /// </summary>
    internal static class MatrixTransformRun
    {
        /// <summary>
        /// The plug-in loaded and run through the proxy; its container holds the services the program registers (content
        /// saver, macro source, script folders in the folder given, protocol data, log, notices) and a curve library.
        /// </summary>
        public static bool RunPlugIn(string folder, List<string> errors, string assayXml, string runDetailsPath, string reportPath)
        {
            var container = new DependencyContainer();
            container.RegisterInstance(Fake<INormeRexDesktopLocations>(("get_PluginsFolder", _ => folder)));
            container.RegisterInstance<IPlugInFactory>(new NormeRex.Factory.PlugInFactory());
            container.RegisterInstance<IContentSaver>(new FileContentSaver());
            container.RegisterInstance(Fake<IRootMacroSource>());
            container.RegisterInstance<IScriptFolderData>(new ScriptFolderData(folder, folder, folder, Path.Combine(folder, "scripts.log")));
            container.RegisterInstance(Fake<IAssayData>());
            container.RegisterInstance<ICurveLibrary>(new DiskCurveLibrary(Fake<IAssayPackageContent>()));
            container.RegisterInstance(Fake<ILog>(("Error", args => { errors.Add((string)args[0]); return null; })));
            container.RegisterInstance(Fake<IAnalysisSaamService>(("ShowSaam", args => { errors.Add(Describe(args[0])); return null; })));

            var proxyType = typeof(MatrixTransform).Assembly.GetType("ImportWizard.AnalysisPlugInProxy", true);
            var proxy = Activator.CreateInstance(proxyType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { container }, CultureInfo.InvariantCulture);
            Invoke(proxy, "InitializePlugIn", "MatrixTransform", typeof(MatrixTransform).FullName);
            Invoke(proxy, "ConfigureAssay", assayXml, runDetailsPath, new Dictionary<string, string>());
            return (bool)Invoke(proxy, "BuildReport", reportPath);
        }

        /// <summary>
        /// The run details written as the analysis writes them for the plug-in (run1.assayRunDetails.xml in the folder
        /// given): the plate's layout and its readings.
        /// </summary>
        public static string RunDetailsFile(string folder, string layout, string readings)
        {
            var run = new AssayRunDetails
            {
                Assay = new AssayRunDetailsAssay
                {
                    UserData = new AssayRunDetailsAssayUserData
                    {
                        Layout = new AssayRunDetailsAssayUserDataLayout { UserLayout = ModelSerializer.DeserializeString<UserLayoutType>(layout) },
                        RawData = new AssayRunDetailsAssayUserDataRawData { Contents = new AssayRunDetailsAssayUserDataRawDataContents { Value = readings } },
                    },
                },
            };
            var path = Path.Combine(folder, "run1.assayRunDetails.xml");
            ModelSerializer.SerializeToFile(run, path);
            return path;
        }

        /// <summary> The 4PL the standards are read on: 0.1 at no concentration up to 2.0, its midpoint at 50. </summary>
        public static double FourPL(double x) => 0.1 + (2.0 - 0.1) / (1 + Math.Pow(x / 50.0, -1.2));

        /// <summary> The readings of a 4 x 2 plate: the concentrations given read on the 4PL, then a sample at 20. </summary>
        public static string FourPLReadings(double[] concentrations)
        {
            var readings = concentrations.Select(FourPL).Concat(new[] { FourPL(20) }).Select(v => v.ToString("R", CultureInfo.InvariantCulture)).ToArray();
            return "Plate 1\nReading\n" + string.Join(" ", readings.Take(4)) + "\n" + string.Join(" ", readings.Skip(4)) + "\n";
        }

        /// <summary> The standards' concentrations, read on the 4PL. </summary>
        public static readonly double[] Concentrations = { 1, 3, 10, 30, 100, 300, 1000 };

        // A 4 x 2 plate: the seven standards (type 2) A1-D1 and A2-C2, each its own group, and a sample at D2.
        public const string StandardCurveLayout =
            "<UserLayoutType><LayoutDimensions Width=\"4\" Height=\"2\" />" +
            "<SampleTypes><SampleType Id=\"2\" Name=\"Standard\" Colour=\"Red\" /><SampleType Id=\"3\" Name=\"Sample\" Colour=\"Blue\" /></SampleTypes>" +
            "<SingleLayoutLight NumPositions=\"8\"><LayoutPositions>" +
            "<LayoutPos Id=\"1\" TypeId=\"2\" Group=\"1\" /><LayoutPos Id=\"2\" TypeId=\"2\" Group=\"2\" /><LayoutPos Id=\"3\" TypeId=\"2\" Group=\"3\" />" +
            "<LayoutPos Id=\"4\" TypeId=\"2\" Group=\"4\" /><LayoutPos Id=\"5\" TypeId=\"2\" Group=\"5\" /><LayoutPos Id=\"6\" TypeId=\"2\" Group=\"6\" />" +
            "<LayoutPos Id=\"7\" TypeId=\"2\" Group=\"7\" /><LayoutPos Id=\"8\" TypeId=\"3\" Group=\"1\" />" +
            "</LayoutPositions></SingleLayoutLight></UserLayoutType>";

        /// <summary> The run details of the standards read on the 4PL and the sample at 20, on the standard curve plate. </summary>
        public static string StandardCurveRunDetails(string folder) => RunDetailsFile(folder, StandardCurveLayout, FourPLReadings(Concentrations));

        /// <summary>
        /// One endpoint reading on a 4 x 2 plate and a 4PL standard curve fit of it into "Conc" (standards of type 2 at the
        /// concentrations, on the sample types given), with the step's contents and the report's items given.
        /// </summary>
        public static string StandardCurveAssay(TransformContentItem[] stepContents, ReportItemBase[] reportItems, string types = "3")
        {
            var assay = new assay
            {
                Layouts = new assayLayouts { Width = 4, Height = 2 },
                Measurements = new[] { new NormeRex.Data.Xml.Matrix { Id = "Raw", Name = "Reading", Type = MatrixType.Endpoint } },
                sections = new assaySection[0],
            };
            var settings = ModelSerializer.DeserializeString<TransformSettings>("<TransformSettings Types=\"" + types + "\" />");
            settings.Item = new StandardCurveFitSettings
            {
                StandardType = 2,
                Concentrations = string.Join(",", Concentrations),
                FitMethod = FitMethod.Item4PL,
                FitToStandard = MatrixTransformAnalysisTransformsTransformSettingsStandardCurveFitFitToStandard.Points,
                CalculateFrom = CurveFitCalculateFrom.Replicates,
            };
            assay.SetMTAConfiguration(new MatrixTransformAnalysis
            {
                Raw = new[] { new RawMatrix { Id = "Raw1", Type = RawMatrixType.Endpoint } },
                Transforms = new MatrixTransformAnalysisTransforms
                {
                    Transform = new[]
                    {
                        new Transform
                        {
                            ClassName = ClassName.StandardCurveFit,
                            Matrices = new TransformMatrices { Input = new[] { new InputMatrix { Id = "Raw1" } }, Output = new[] { new OutputMatrix { Id = "Conc" } } },
                            Settings = settings,
                            ReportContent = stepContents == null ? null : new NormeRex.Data.Xml.TransformReportContent { Item = stepContents },
                        },
                    },
                },
                Report = new MatrixTransformAnalysisReport { FontName = "Arial", FontSize = 9, Items = reportItems },
            });
            return assay.SerializeToString();
        }

        public static string Describe(object notice)
        {
            var message = notice?.GetType().GetProperty("Message")?.GetValue(notice);
            return "Notice: " + (message ?? notice);
        }

        public static object Invoke(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary> Values equal within the relative tolerance given (absolute below 1). </summary>
        public sealed class Near : IEqualityComparer<double>
        {
            private readonly double relative;

            public Near(double relative = 1e-6)
            {
                this.relative = relative;
            }

            public bool Equals(double x, double y) => Math.Abs(x - y) <= relative * Math.Max(1.0, Math.Abs(x));

            public int GetHashCode(double obj) => 0;
        }
    }
}
