namespace NormeRex.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Xml.Linq;
    using Manta2Integration;
    using TEMPLATESLib;
    using Xunit;

    /// <summary>
    /// The Manta2 automation (Manta2Integration) on the legacy software's coclass stand-ins (stubs/MantaInterop): the
    /// layout converter of a template, a run calculated from plates data set up in memory (the path that needs no
    /// instrument and no legacy files), its refusals, and AssayPlugIns' Lorlemex plug-in, which runs the legacy
    /// software's protocol.
    /// </summary>
    public class Manta2IntegrationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Manta2IntegrationTests_" + Guid.NewGuid().ToString("N"));

        public Manta2IntegrationTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TemplateBecomesALayoutDefinitionWithLocalSampleTypesAndTheLayoutsSequence()
        {
            // Two 3x2 layouts read in turn: standards (global type 2) and unknowns (global type 5); type 3 is selected but unused.
            var template = Template(3, 2, new[] { 1, 3, 2, 5 },
                new[] { (2, 1), (2, 2), (5, 1), (5, 2), (0, 0), (5, 3) },
                new[] { (5, 1), (5, 1), (5, 2), (0, 0), (0, 0), (0, 0) });
            string path = Path.Combine(folder, "layout.xml");

            new TemplateToLayoutDefinitionXml().ConvertTemplateToLayoutDefinitionXML(template, path, false);

            var root = XDocument.Load(path).Root;
            // Type 1 always, then the types used on a plate to read, numbered locally in their selection order.
            Assert.Equal(new[] { "1:1:Unused:Unused", "2:2:Standard:Standard", "3:5:Unknown:Unknown" },
                root.Element("SampleTypes").Elements("SampleType").Select(t => string.Join(":", (string)t.Attribute("Id"), (string)t.Attribute("IdGlobal"), (string)t.Attribute("Name"), (string)t.Attribute("InherentType"))));
            var layouts = root.Element("Layouts");
            Assert.Equal("2|3|2|Plate", string.Join("|", (string)layouts.Attribute("Count"), (string)layouts.Attribute("Width"), (string)layouts.Attribute("Height"), (string)layouts.Attribute("Type")));
            // The used wells only, their type local.
            Assert.Equal(new[] { "1:2:1", "2:2:2", "3:3:1", "4:3:2", "6:3:3" }, Positions(layouts.Elements("Layout").First()));
            Assert.Equal(new[] { "1:3:1", "2:3:1", "3:3:2" }, Positions(layouts.Elements("Layout").Last()));
            var sequence = root.Element("LayoutsSequence");
            Assert.Equal("2", (string)sequence.Element("Layouts").Attribute("Count"));
            Assert.Equal(new[] { "1", "2" }, sequence.Element("Sequence").Element("Step").Elements("Layout").Select(l => (string)l.Attribute("Id")));

            // The type and group count of the types read (type 1 left out).
            Assert.Equal("2,2,5,5", new TemplateToLayoutDefinitionXml().ConvertTemplateToTypeGroupCountCSVString(template));
        }

        [Fact]
        public void ALayoutLeftUnreadKeepsItsSampleTypesForTheLayoutsSequence()
        {
            // Two layouts in the sequence, one plate read: the controls (type 3) stand only on the second layout.
            var template = Template(2, 1, new[] { 1, 3, 5 }, new[] { (5, 1), (5, 2) }, new[] { (3, 1), (5, 1) });
            template.TruncatePlateLayoutsToRead(1);
            string path = Path.Combine(folder, "unread.xml");

            new TemplateToLayoutDefinitionXml().ConvertTemplateToLayoutDefinitionXML(template, path, false);

            var root = XDocument.Load(path).Root;
            Assert.Equal(new[] { "1:1", "2:3", "3:5" },
                root.Element("SampleTypes").Elements("SampleType").Select(t => (string)t.Attribute("Id") + ":" + (string)t.Attribute("IdGlobal")));
            Assert.Equal("1", (string)root.Element("Layouts").Attribute("Count"));
            Assert.Equal(new[] { "1:2:1", "2:3:1" }, Positions(root.Element("LayoutsSequence").Element("Layouts").Elements("Layout").Last()));
        }

        [Fact]
        public void RackModeWritesALayoutForEachRowOfEachPlate()
        {
            var template = Template(2, 2, new[] { 1, 5 }, new[] { (5, 1), (0, 0), (5, 2), (5, 3) });
            string path = Path.Combine(folder, "rack.xml");

            new TemplateToLayoutDefinitionXml().ConvertTemplateToLayoutDefinitionXML(template, path, true);

            var root = XDocument.Load(path).Root;
            var layouts = root.Element("Layouts").Elements("Layout").ToList();
            Assert.Equal("Rack", (string)root.Element("Layouts").Attribute("Type"));
            // A row a layout, its positions the columns of the row.
            Assert.Equal(new[] { "1:2:1" }, Positions(layouts[0]));
            Assert.Equal(new[] { "1:2:2", "2:2:3" }, Positions(layouts[1]));
            Assert.Null(root.Element("LayoutsSequence"));
        }

        [Fact]
        public void AutomationCalculatesARunOfPlatesDataSetUpInMemory()
        {
            var template = Template(3, 1, new[] { 1, 5 }, new[] { (5, 1), (5, 2), (5, 3) });
            var protocol = new MASSDATALib.AssayProtocol { Name = "Endpoint", MantaUsage = MantaUsage() };
            ((TRANSFORMSLib.TransformManager)protocol.TransformManager).Template = template;
            var wells = new[] { Well(1.5), Well(2.5), Well(3.5) };
            var plate = new MATRIXDATALib.MatrixDataCollection();
            plate.AddItem(Com.Make("ICommonMatrixData", ("Wells", wells.ToList())));
            var automate = new MantaAutomate
            {
                AssayProtocol = protocol,
                PlatesData = new MATRIXDATALib.PlatesData { Plates = new object[] { plate } },
                FlaggedPositions = new[] { 2 },
                TransformTableDataTargets = new[] { 0 },
                TransformTableData = new[] { new[] { "S1", "S2", "S3", "S4" } },
            };

            automate.SetupProtocolResultsAndCalculate();

            Assert.Equal(new[] { 1.5, 2.5, 3.5 }, automate.GetResultsEndpointDataForMatrix(1, 1));
            // The user's flag lands on the second well of plate 1, matrix 1.
            Assert.Equal(new[] { null, "USERSTATUS_USERFLAGGED", null }, wells.Select(w => Com.Value(w, "UserStatus")?.ToString()));
            // Target 0 is the template's sample IDs: one a group of the unknowns, the surplus ID dropped.
            Assert.Equal(3, template.NumSampleIDs);
            Assert.Equal("S2", template.get_SampleIDByGroup(5, 2));
            Assert.Equal(new[] { 1.5, 2.5, 3.5 }, new Manta2ResultsAccess(automate.AssayResults).GetEndpointReadings(1, 1));
        }

        [Fact]
        public void AutomationRefusesATableDataTargetOutsideTheTransformsAndALegacyProtocolItCannotRead()
        {
            var template = Template(1, 1, new[] { 1, 5 }, new[] { (5, 1) });
            var protocol = new MASSDATALib.AssayProtocol { MantaUsage = MantaUsage() };
            ((TRANSFORMSLib.TransformManager)protocol.TransformManager).Template = template;
            var plate = new MATRIXDATALib.MatrixDataCollection();
            plate.AddItem(Com.Make("ICommonMatrixData", ("Wells", new List<object> { Well(1) })));
            var automate = new MantaAutomate
            {
                AssayProtocol = protocol,
                PlatesData = new MATRIXDATALib.PlatesData { Plates = new object[] { plate } },
                TransformTableDataTargets = new[] { 1 },
                TransformTableData = new[] { new[] { "1" } },
            };

            var outside = Assert.Throws<MantaAutomateException>(() => automate.SetupProtocolResultsAndCalculate());
            Assert.Equal("The TransNum target is outside the range of defined transforms.", outside.Message);

            // A protocol file of the legacy software is not read here.
            string apr = Path.Combine(folder, "assay.apr");
            File.WriteAllBytes(apr, new byte[] { 0xD0, 0xCF, 0x11, 0xE0 });
            var unread = Assert.Throws<Manta2FileLoadException>(() => new MantaAutomate { APRFilename = apr, PlatesData = new MATRIXDATALib.PlatesData { Plates = new object[] { plate } } }.SetupProtocolResultsAndCalculate());
            Assert.Equal("Manta2 LoadedOK is false: " + apr, unread.Message);
        }

        [Fact]
        public void ImportFindsNoImporterWithoutTheLegacySoftware()
        {
            string raw = Path.Combine(folder, "raw.txt");
            File.WriteAllText(raw, "1.5\t2.5");
            var import = new Manta2Import(new[] { Path.Combine(folder, "reader.mis") }, raw);

            var refused = Assert.Throws<QuavaRia.JalraliaException>(() => import.SearchAndImport(true));

            Assert.Equal("Could not create Manta Importer (MImports.ImportScript)", refused.Message);
        }

        [Fact]
        public void LorlemexLooksForItsProtocolBeforeRunningIt()
        {
            var plugIn = (NormeRex.PlugIns.Interfaces.IAnalysisPlugIn)new AssayPlugIns.Lorlemex();

            var missing = Assert.Throws<FileNotFoundException>(() => plugIn.BuildHtmlReport(Path.Combine(folder, "report.htm"), ""));

            Assert.EndsWith("lorlemex103 laly.apr", missing.Message);
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void LorlemexWritesTheCurveSlopeAssaysCtValuesForItsFirstRunOfTheProtocol()
        {
            // The uploaded sheet: ten header lines, then a sample a line (';'-separated, decimal commas); the run's
            // table 100 names the curve slope assay, table 101 the normal data's.
            string sheet = Path.Combine(folder, "sheet.csv");
            var lines = Enumerable.Range(1, 10).Select(i => "Header " + i).Concat(new[]
            {
                "S02;B;Unknown;1;Assay_7;FAM;24,1;1;Pos;0,2",
                "S01;A;Unknown;1;Assay_7;FAM;23,5;1;Pos;0,2",
                "S01;A;Unknown;1;Assay_9;FAM;30,0;1;Pos;0,2",
            });
            File.WriteAllText(sheet, string.Join("\r\n", lines));
            string runDetails = Path.Combine(folder, "run.xml");
            File.WriteAllText(runDetails, $"<AssayRunDetails><Assay ArrayTransNums='100,101'><UserData><RawData><Contents UploadedFilePath='{sheet}' /></RawData><TableData>7</TableData><TableData>9</TableData></UserData></Assay></AssayRunDetails>");
            Directory.CreateDirectory(Path.Combine(folder, "TestApr"));
            File.WriteAllBytes(Path.Combine(folder, "TestApr", "lorlemex103 laly.apr"), new byte[] { 0xD0, 0xCF, 0x11, 0xE0 });
            var plugIn = (NormeRex.PlugIns.Interfaces.IAnalysisPlugIn)new AssayPlugIns.Lorlemex();
            plugIn.LoadRunDetails(runDetails);

            string currentDirectory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try
            {
                // The protocol is the legacy software's, which is not read here.
                Assert.Throws<Manta2FileLoadException>(() => plugIn.BuildHtmlReport(Path.Combine(folder, "report.htm"), ""));
            }
            finally
            {
                Directory.SetCurrentDirectory(currentDirectory);
            }

            // Its first run's data: the curve slope assay's Ct values in sample order, with decimal points.
            Assert.Equal("23.5 24.1 ", File.ReadAllText(Path.Combine(folder, "reportdataformanta.txt")));
        }

        [Fact]
        public void AReportsPngImageNamedWithAnUppercaseExtensionIsRenamedToPng()
        {
            string report = Path.Combine(folder, "report.htm");
            File.WriteAllText(report, "<img src=\"chart.BMP\">");
            // A 1x1 PNG image
            File.WriteAllBytes(Path.Combine(folder, "chart.BMP"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));

            HtmlFixer.FixManta25HtmlReport(report);

            Assert.Equal("<img src=\"chart.png\">", File.ReadAllText(report));
            Assert.Equal(new[] { "chart.png", "report.htm" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));
        }

        private static IEnumerable<string> Positions(XElement layout)
        {
            return layout.Elements("Pos").Select(p => string.Join(":", (string)p.Attribute("Id"), (string)p.Attribute("TypeId"), (string)p.Attribute("Group")));
        }

        /// <summary>
        /// A template of the layouts given (a well type and group a position; group 0 unused), read in one step, on a well
        /// types manager with the legacy software's five basic types.
        /// </summary>
        private static Template Template(int width, int height, int[] selectedTypes, params (int Type, int Group)[][] layouts)
        {
            var wellTypesManager = new WellTypesManager();
            var names = new[] { "Unused", "Standard", "Control", "Blank", "Unknown" };
            var inherent = new[] { DAZ_IWELLTYPE.DAZ_IWELLTYPE_UNUSED, DAZ_IWELLTYPE.DAZ_IWELLTYPE_STANDARD, DAZ_IWELLTYPE.DAZ_IWELLTYPE_CONTROL, DAZ_IWELLTYPE.DAZ_IWELLTYPE_BLANK, DAZ_IWELLTYPE.DAZ_IWELLTYPE_UNKNOWN };
            for (int i = 0; i < names.Length; i++)
                wellTypesManager.WellTypes.AddItem(new WellType { Index = i + 1, Name = names[i], InherentWellType = inherent[i], BackgroundColour = 0xFFFFFF, PopulationNum = 1 });

            var template = new Template { Width = width, Height = height, IsMultiplePlate = layouts.Length > 1, WellTypesManager = wellTypesManager, SelectedWellTypes = selectedTypes.Cast<object>().ToArray() };
            foreach (var layout in layouts)
            {
                var plateLayout = new PlateLayout();
                foreach (var (type, group) in layout)
                {
                    var well = (WellTypeGroup)plateLayout.Add();
                    well.WellType = group == 0 ? 1 : type;
                    well.WellGroup = group;
                }
                template.PlateLayouts.AddItem(plateLayout);
            }
            var step = (SequenceStep)template.SequenceSteps.Add();
            step.PlateLayoutIndexes = Enumerable.Range(1, layouts.Length).Cast<object>().ToArray();
            step.RepeatCount = 1;
            template.SetupPlateLayoutsToReadSimple();
            return template;
        }

        private static object Well(double reading)
        {
            return Com.Make("IEndpointWellData", ("Reading", reading));
        }

        private static object MantaUsage()
        {
            return new Com(typeof(MantaAutomate).Assembly.GetType("MHLDLib.IReadConfigurationMantaUsage", true), ("IsImported", false)).GetTransparentProxy();
        }

        /// <summary>
        /// The interop interfaces (MATRIXDATALib, MHLDLib) are embedded types of the library, out of reach of other assemblies
        /// by name: the instrument's objects are made as proxies that answer each property from the given values and keep
        /// what is set.
        /// </summary>
        private class Com : RealProxy
        {
            private readonly Dictionary<string, object> values;

            public Com(Type type, params (string, object)[] values) : base(type) => this.values = values.ToDictionary(v => v.Item1, v => v.Item2);

            public static object Make(string name, params (string, object)[] values) =>
                new Com(typeof(MantaAutomate).Assembly.GetType("MATRIXDATALib." + name, true), values).GetTransparentProxy();

            public static object Value(object proxy, string name) =>
                ((Com)RemotingServices.GetRealProxy(proxy)).values.TryGetValue(name, out var value) ? value : null;

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName.StartsWith("set_"))
                {
                    this.values[call.MethodName.Substring(4)] = call.Args[0];
                    return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                }
                object result = call.MethodName == "GetEnumerator" ? ((IList)this.values["Items"]).GetEnumerator() : this.values[call.MethodName.Substring(4)];
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
