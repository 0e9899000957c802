/*
 * Builds one stapled deliverset of five double-sided A4 pages, feeds it to a sheet session between
 * OpenDeliverset and CloseDeliverset, then pulls sheets until the session reports none left. Each
 * sheet is flattened into front and back render instructions, which are printed and then handed to
 * a spread convertor. The convertor is started before the first Add and finished before any spread
 * is read, and Get is called until it returns null. Program itself is the configuration given to
 * both the session factory and the flattener.
 */
using System;
using System.Linq;
using Ixvera.Dorronex.Sheela;
using Ixvera.Dorronex.Sheela.Lib;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Values;
using Ixvera.Dorronex.Sheela.RenderValues;

namespace Example
{
    /// <summary>
    /// Plays a print server: sends a stapled job of five double-sided A4 pages through a session
    /// and prints every sheet it gets back, then the spreads made of those sheets.
    /// </summary>
    internal class Program : ISystemConfiguration
    {
        public bool CanPrintDuplexOnTabMedia => false;

        private static void Main()
        {
            var config = new Program();
            // Single-argument lengths are millimetres, so this is 210 x 297 mm; being higher than
            // wide, it is the short-edge-fed portrait size the settings below name.
            var a4 = new Size(new Length(210), new Length(297));
            var sheetSettings = new SheetSettings(MediaFeedEdge.ShortEdgeFed, new MediaDescription(a4),
                MediaSource.PdlPage(1), ContentOrientation.Portrait, null);
            var deliverset = new DeliversetSettings(null, null, null, new Stapling(FinishingPosition.TopLeft, 1),
                null, null, null, false, null, null);

            var session = new SessionFactory(config).CreateSheetSession();
            session.OpenDeliverset(true, deliverset, new JobSettings(null, null));
            for (var id = 1; id <= 5; id++)
            {
                // The whole page, from the origin to 210 x 297 mm, serves as every rectangle of
                // the content and is centred by the 0.5, 0.5 alignment.
                var box = a4.AsRectangle();
                var content = new Content(box, box, box, box, a4, BindingEdge.Left, LeafEdge.Left, Plexity.DoubleSided,
                    RequiredLeafSide.Unknown, new Alignment(0.5, 0.5), new Zooming(null, false));
                session.AddPdlPage(new PdlPageSettings(id, content, sheetSettings, ContentOrientation.Portrait));
            }
            session.CloseDeliverset(true);

            var flattener = Flattener.CreateInstance(config);
            var spreads = new SheetToSpreadConvertor();
            spreads.Start();
            SheetResult result;
            while ((result = session.GetNextSheet()).SheetAvailability != SheetAvailability.NoMoreSheetsAvailable)
            {
                // This result carries no sheet, so the loop asks again.
                if (result.SheetAvailability == SheetAvailability.MorePdlPagesNeeded)
                {
                    continue;
                }
                var sheet = result.Sheet;
                var rendering = flattener.Flatten(sheet);
                Console.WriteLine($"Sheet {sheet.Id} on {sheet.MediaDescription}");
                Print("front", rendering.Front);
                Print("back", rendering.Back);
                spreads.Add(rendering, sheet);
            }

            spreads.Finish();
            SpreadRenderingWithAssociatedSheets spread;
            while ((spread = spreads.Get()) != null)
            {
                // Either sheet of a spread may be null and is shown as a dash.
                Console.WriteLine($"Spread {spread.Spread.Positioning}: sheet {spread.FirstSheet?.Id.ToString() ?? "-"} | sheet {spread.SecondSheet?.Id.ToString() ?? "-"}");
            }
        }

        private static void Print(string face, SheetFace sheetFace)
        {
            // A face without an imposition prints no lines.
            var instructions = sheetFace.Imposition?.RenderInstructions ?? Enumerable.Empty<RenderInstruction>();
            foreach (var instruction in instructions)
            {
                // A mark is named by its id; otherwise a valid size means page content, and a size
                // measured in mlk means none.
                var what = instruction.MarkType?.MarkId ?? (instruction.Size.IsValid ? $"page {instruction.PdlPageId}" : "no content");
                Console.WriteLine($"  {face,-5} {instruction.Type,-8} {what,-14} {instruction.Transformation}");
            }
        }
    }
}
