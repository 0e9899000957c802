/*
 * Turns a sheet's imposition object tree into render instructions for each face. Flatten(Sheet)
 * calls Convert for the front and then the back. Convert places the imposition on the sheet and
 * hands it to the public Flatten, which starts a recursive walk: a flatten over an object history
 * emits its properties, then its transitions. FlattenTransitions descends into child histories and
 * emits transition parameters through FlattenAttributes. Each step extends a RenderContext through
 * CalculateRenderContext, which grows the named transformation chain and maps the clip path into
 * local coordinates, while two fields, _leafList and _looseLeaf, carry leaf records and fold state
 * across the walk.
 */
namespace Ixvera.Dorronex.Sheela.Lib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Extractor;
    using IFaces;
    using Objects;
    using RenderValues;
    using Values;
    using Attribute = Extractor.Attribute;
    using Imposition = RenderValues.Imposition;

    public class Flattener : IFlattener
    {
        /// <summary>
        /// Leaf records collected from ToReallyLeaf parameters; Convert replaces it with a new list
        /// on each call, and FlattenAttributes appends to it during the walk.
        /// </summary>
        private List<LeafInfo> _leafList;
        /// <summary>
        /// Value copied into LeafInfo.ShowSeparate; set true at the start of Flatten(Sheet) and
        /// cleared by the first ToFold transition, and not reset between the front and back
        /// conversions, so a fold met on the front also affects leaves recorded on the back.
        /// </summary>
        private bool _looseLeaf;

        public ISystemConfiguration SystemConfiguration { get; }

        internal Flattener(ISystemConfiguration configuration)
        {
            SystemConfiguration = configuration;
        }

        /// <summary>
        /// The constructor is internal, so callers outside the assembly obtain instances through
        /// this factory, typed as the interface.
        /// </summary>
        public static IFlattener CreateInstance(ISystemConfiguration configuration)
        {
            return new Flattener(configuration);
        }

        public SheetRendering Flatten(Sheet sheet)
        {
            _log.Trace3($"Flatten {sheet.Id}");
            // Initially assume each leaf is a 'turned' leaf
            _looseLeaf = true;

            // The initializer runs in order: Front, then Back, then LeafList is read. Since each
            // Convert starts a fresh _leafList, the LeafList returned holds only the leaves
            // recorded while converting the back face.
            var result = new SheetRendering
            {
                Front = Convert(sheet, Face.Front),
                Back = Convert(sheet, Face.Back),
                LeafList = _leafList
            };

            return result;
        }

        private SheetFace Convert(Sheet sheet, Face face)
        {
            _log.Trace3($"Convert Sheet {sheet.Id} {face}");

            // Reset before the null check, so a sheet without imposition still leaves an empty
            // list rather than the leaves of an earlier face or sheet.
            _leafList = new List<LeafInfo>();

            var imposition = sheet.Imposition;

            // No imposition gives an empty face; the shift, rotation and clip handling below are
            // skipped entirely.
            if (imposition == null)
                return new SheetFace();

            var sheetSize = sheet.FeedEdgeSize;

            // Transformation of imposition on sheet
            var imposition2Sheet = Transformation.Identity;

            // Transformation of sheet marks on sheet
            var marks2Sheet = Transformation.Identity;

            if (face == Face.Back)
            {
                // Back-face mirror: a translation by the full sheet width combined with
                // Orientation.Flip180. The public Flatten builds the same mirror for the
                // imposition's own coordinates.
                var mirror = new Transformation(new Translation(sheetSize.Width, Length.ZeroPT), Orientation.Flip180);

                // The imposition gets the back image shift and the mirror, while sheet marks get
                // only the mirror.
                imposition2Sheet *= imposition.BackImageShift;
                imposition2Sheet *= mirror;

                marks2Sheet *= mirror;
            }
            else
            {
                imposition2Sheet *= imposition.FrontImageShift;
            }

            // Rotation is composed last on both faces, after the shift and any mirror.
            imposition2Sheet *= imposition.Rotation;

            // The feed-edge size passed here also becomes the root clip rectangle inside the
            // public Flatten.
            var renderInstructions = Flatten(imposition, sheetSize, face);
            renderInstructions.Size = sheetSize;

            renderInstructions.Color = sheet.MediaDescription.RgbColor;

            // Imposition stays null when no instruction-carrying CreateSheetFace overload
            // contributed to the result, so the sheet transform and clip are only set when
            // imposition content exists.
            if (renderInstructions.Imposition != null)
            {
                renderInstructions.Imposition.CtmToSheet = imposition2Sheet;
                renderInstructions.Imposition.ClipPath = imposition.ClipPath;

                // && binds tighter than ||: the clip is emptied for the back of tab media when the
                // system cannot print duplex on tabs, and for inserts on both faces whatever the
                // tab or duplex settings.
                if (!SystemConfiguration.CanPrintDuplexOnTabMedia &&
                    sheet.MediaDescription.Tab == MediaTab.Tab && face == Face.Back ||
                    sheet.MediaDescription.Insert)
                {
                    // A zero-by-zero clip rectangle leaves no visible area for the imposition
                    // content; sheet marks have their own transform and are not touched by this
                    // clip.
                    renderInstructions.Imposition.ClipPath = new Size(Length.ZeroMM, Length.ZeroMM).AsRectangle();
                }
            }

            // Marks use only the back mirror computed above, never the image shifts or the
            // rotation.
            renderInstructions.SheetMarks.CtmToSheet = marks2Sheet;
            renderInstructions.SheetShape = sheet.SheetShapePath;

            return renderInstructions;
        }

        public SheetFace Flatten(Objects.Imposition imposition, Size size, Face face)
        {
            _log.Trace3($"Flatten Imposition {imposition} {face}");

            // Root transformation: identity on the front, the width-based mirror on the back; it
            // becomes the first named step of every instruction's TransformationInSteps.
            var ctm = Transformation.Identity;

            if (face == Face.Back)
            {
                var mirror = new Transformation(new Translation(size.Width, Length.ZeroPT), Orientation.Flip180);

                ctm *= mirror;
            }

            // The root context clips to the whole sheet rectangle and holds the imposition's own
            // history. CalculateRenderContext copies this ObjectHistory to every nested context,
            // so visibility checks below always use this root history.
            var renderInstructions = Flatten(
                imposition.ObjectHistory,
                new RenderContext
                {
                    Transformations = new List<Tuple<string, Transformation>>
                    {
                        Tuple.Create("sheet_to_imposition_coord", ctm)
                    },
                    ClipPath = size.AsRectangle(),
                    Face = face,
                    ObjectHistory = imposition.ObjectHistory
                });

            // HasPdlContent is set on a face when the query reports that face as printed; a result
            // of Both sets it on each face.
            var printedFace = PrintedFacesQuery.Create().Start(imposition.ObjectHistory);

            if (printedFace == face || printedFace == Face.Both)
            {
                renderInstructions.Imposition.HasPdlContent = true;
            }

            return renderInstructions;
        }

        private SheetFace Flatten(ObjectHistory objectHistory, RenderContext c)
        {
            _log.Trace3($"Flatten Imposition {objectHistory}");
           
            ShowRenderContext(c);

            var renderInstructions = CreateSheetFace();

            _log.Trace3("Flatten imposition: " + objectHistory.Type);
            _log.Trace3("Associated transformations are");
            foreach (var transformation in objectHistory.Transformations)
            {
                _log.Trace3(transformation.Item1);
            }
            _log.Trace3("End list of Associated transformations");

            // The history's transformations are appended to the chain and the parent clip is
            // mapped into the history's local coordinates before being intersected with the
            // history's own clip path.
            var newContext = CalculateRenderContext(objectHistory.Transformations, c);

            // Merge new clip path with previous one
            newContext.ClipPath = Rectangle.Intersect(newContext.ClipPath, objectHistory.ClipPath);

            // Properties are emitted before transitions; each contributes at most one instruction,
            // with Comment set to the history type.
            renderInstructions = objectHistory.Properties.Aggregate(renderInstructions,
                (acc, prop) =>
                {
                    var parent = FlattenProperties(objectHistory.Type, prop, newContext);
                    return acc.Concat(parent);
                });

            // Only generate ReallyLeaf if <Imp>/<Transitions>/<Trans> Action = ToReallyLeaf
            // Generate it inside FlattenTransitions when it is beyond bounds(the child output comes first)

            var transitions = objectHistory.Transitions.GetEnumerator();
            // Transitions are walked through one shared enumerator that FlattenTransitions
            // advances itself; this first MoveNext positions it on the first transition, and an
            // empty list adds nothing.
            if (transitions.MoveNext())
            {
                renderInstructions =
                    renderInstructions.Concat(FlattenTransitions(transitions, newContext));
            }

            return renderInstructions;
        }

        private SheetFace FlattenTransitions(IEnumerator<Transition> transitions, RenderContext c)
        {
            _log.Trace3("Flatten transitions");

            ShowRenderContext(c);

            // A ToFold sets _looseLeaf false for the rest of the sheet, including leaves recorded
            // later on the other face.
            var transition = transitions.Current;
            // For the first folding found, block loose leaf
            if (transition.Action == "ToFold")
            {
                _looseLeaf = false;
            }

            _log.Trace3("Flatten transition: " + transition.Action);
            _log.Trace3("Associated transformations are");
            foreach (var transformation in transition.Transformations)
            {
                _log.Trace3(transformation.Item1);
            }
            _log.Trace3("End list of Associated transformations");

            var renderInstructions = CreateSheetFace();

            // ApplyOnFace does not exist in message | ApplyOnFace = Both (NonInterference)
            if (transition.ApplyOnFace == null || transition.ApplyOnFace == Face.Both ||
                transition.ApplyOnFace == c.Face)
            {
                // Reached only when ApplyOnFace is missing, Both, or the face being flattened; a
                // missing value counts as both faces.
                var newContext = CalculateRenderContext(transition.Transformations, c);

                // Each child is an object history flattened recursively with this transition's
                // context, so its instructions include this transition's transformations.
                renderInstructions = transition.Children.Aggregate(renderInstructions,
                    (acc, child) =>
                    {
                        _log.Trace3("Child:" + child.Type);
                        var childInstruction = Flatten(child, newContext);
                        return acc.Concat(childInstruction);
                    });

                // Later transitions are flattened inside this one's context, so transformations
                // nest on top of all earlier ones in the list: for transitions A, B, C, the
                // context of C carries the steps of A and B.
                if (transitions.MoveNext())
                {
                    // Not required to generate throw before doing nextTran actions
                    var nextTran = FlattenTransitions(transitions, newContext);
                    renderInstructions = renderInstructions.Concat(nextTran);
                }

                // Parameters are flattened last and with the incoming context c, not newContext.
                // Because this runs after the remaining transitions, a ToFold later in the list
                // has already cleared _looseLeaf when an earlier ToReallyLeaf records its leaves.
                renderInstructions = transition.Parameters.Aggregate(renderInstructions,
                    (acc, attr) =>
                    {
                        var parent = FlattenAttributes(transition.Action, attr, c);
                        return acc.Concat(parent);
                    });
            }
            else
            {
                // A transition for the other face contributes no children or parameters, but the
                // walk continues with the unchanged context so later transitions still apply.
                if (transitions.MoveNext())
                {
                    // SF_MOVE throw might be generated for pick even
                    // though there are no children with this Transition
                    renderInstructions = FlattenTransitions(transitions, c);
                }
            }

            return renderInstructions;
        }

        private SheetFace FlattenProperties(string action, Attribute attribute, RenderContext c)
        {
            _log.Trace3($"Flatten Properties {attribute.MarkType?.MarkCategory} {attribute.PdlPageId}");
           
            ShowRenderContext(c);

            // Stays an empty face when the attribute is not visible on the face being flattened.
            var renderInstructions = CreateSheetFace();

            // Visibility is judged against the context's ObjectHistory, which is the root
            // imposition history.
            var visibleFace = attribute.Face(c.ObjectHistory);

            if (visibleFace == Face.Both || visibleFace == c.Face)
            {
                _log.Trace3("Flatten Properties (generating render instruction)");

                var instructions = new List<RenderInstruction>
                {
                    new RenderInstruction
                    {
                        // Properties use the context as is: the combined chain and clip of the
                        // owning object history, with no transformation of their own.
                        Transformation = Transformation.CombineSteps(c.Transformations),
                        TransformationInSteps = c.Transformations,
                        ClipPath = c.ClipPath,
                        Type = attribute.Type,
                        Size = attribute.Size,
                        PdlPageId = attribute.PdlPageId,
                        ColorBarName = attribute.ColorBarName,
                        InfoBarName = attribute.InfoBarName,
                        MarkType = attribute.MarkType,
                        Comment = action,
                        PageNumber = attribute.PageNumber
                    }
                };

                // We only support overlay marks, that are known for specific
                if (attribute.MarkType != null && attribute.MarkType.Value.MarkPurpose == MarkPurpose.Overlay)
                {
                    // Overlay marks go to the sheet-marks list; every other instruction, including
                    // one whose MarkType is null, goes to the imposition list.
                    renderInstructions = CreateSheetFace(new List<RenderInstruction>(), instructions);
                }
                else
                {
                    renderInstructions = CreateSheetFace(instructions, new List<RenderInstruction>());
                }
            }

            return renderInstructions;
        }

        private SheetFace FlattenAttributes(string action, Attribute attribute, RenderContext c)
        {
            // ToReallyLeaf parameters describe leaves rather than content: each is stored in
            // _leafList with the current _looseLeaf value and yields an empty face.
            if (action == "ToReallyLeaf")
            {
                _leafList.Add(new LeafInfo
                {
                    Id = attribute.LeafId,
                    LeafEdge = attribute.LeafEdge,
                    BindingEdge = attribute.BindingEdge,
                    Transformation = attribute.Transformation,
                    Size = attribute.Size,
                    ShowSeparate = _looseLeaf
                });

                return CreateSheetFace();
            }

            _log.Trace3($"Flatten Attribute {attribute.MarkType?.MarkCategory} {attribute.PdlPageId}" +
                        (attribute.PageNumber.HasValue
                            ? $"{attribute.PageNumber.Value.PageNumber}&{attribute.PageNumber.Value.Alignment}"
                            : ""));
            
            ShowRenderContext(c);

            var renderInstructions = CreateSheetFace();

            var visibleFace = attribute.Face(c.ObjectHistory);

            // Render images that are totally handled here and that apply for both faces.
            if (visibleFace == Face.Both || visibleFace == c.Face)
            {
                // Unlike a property, an attribute adds its own transformation, labelled with its
                // Type, so its instruction's clip is expressed in the attribute's coordinates.
                var newContext =
                    CalculateRenderContext(Tuple.Create($"{attribute.Type}", attribute.Transformation),
                        c);

                var instructions =
                    new List<RenderInstruction>
                    {
                        new RenderInstruction
                        {
                            Transformation = Transformation.CombineSteps(newContext.Transformations),
                            TransformationInSteps = newContext.Transformations,
                            ClipPath = newContext.ClipPath,
                            Type = attribute.Type,
                            Size = attribute.Size,
                            PdlPageId = attribute.PdlPageId,
                            ColorBarName = attribute.ColorBarName,
                            InfoBarName = attribute.InfoBarName,
                            MarkType = attribute.MarkType,
                            Comment = action,
                            PageNumber = attribute.PageNumber
                        }
                    };

                // We only support overlay marks, that are known for specific
                if (attribute.MarkType != null && attribute.MarkType.Value.MarkPurpose == MarkPurpose.Overlay)
                {
                    renderInstructions = CreateSheetFace(new List<RenderInstruction>(), instructions);
                }
                else
                {
                    renderInstructions = CreateSheetFace(instructions, new List<RenderInstruction>());
                }
            }

            return renderInstructions;
        }

        /// <summary>
        /// Only SheetMarks is created here, so a result built from this overload alone has a null
        /// Imposition.
        /// </summary>
        private static SheetFace CreateSheetFace()
        {
            return new SheetFace
            {
                SheetMarks = new Imposition()
            };
        }

        private static SheetFace CreateSheetFace(IEnumerable<RenderInstruction> impositionInstructions, IEnumerable<RenderInstruction> sheetMarkInstructions)
        {
            return new SheetFace
            {
                Imposition = new Imposition { RenderInstructions = impositionInstructions },
                SheetMarks = new Imposition { RenderInstructions = sheetMarkInstructions }
            };
        }

        /// <summary>
        /// Wraps a single named transformation in a list and defers to the list overload.
        /// </summary>
        internal static RenderContext CalculateRenderContext(Tuple<string, Transformation> transformation,
            RenderContext c)
        {
            var transformations = new List<Tuple<string, Transformation>>
            {
                transformation
            };
            return CalculateRenderContext(transformations, c);
        }

        internal static RenderContext CalculateRenderContext(
            List<Tuple<string, Transformation>> transformations,
            RenderContext c)
        {
            // A new context is built rather than changing c, so siblings flattened with the same
            // parent context are unaffected.
            var newContext = new RenderContext();

            // Compose list
            newContext.Transformations = new List<Tuple<string, Transformation>>();
            // Parent steps come first, so TransformationInSteps records the full chain from the
            // sheet down to the current object.
            newContext.Transformations.AddRange(c.Transformations);
            newContext.Transformations.AddRange(transformations);

            // Only the new steps are composed: the parent clip is already in parent coordinates,
            // so mapping it through the inverse of the new steps, for example steps A then B
            // giving Identity*A*B, puts it into local coordinates. An empty list leaves the clip
            // unchanged.
            var o = Transformation.Identity;
            foreach (var transformation in transformations)
            {
                o *= transformation.Item2;
            }

            var clipPath = o.Inverse().Transform(c.ClipPath);
            newContext.ClipPath = clipPath;
            newContext.Face = c.Face;
            newContext.ObjectHistory = c.ObjectHistory;

            return newContext;
        }

        /// <summary>
        /// This only writes to the log.
        /// </summary>
        private void ShowRenderContext(RenderContext c)
        {
            _log.Trace3("Render context:");
            _log.Trace3("Associated transformations are");
            foreach (var transformation in c.Transformations)
            {
                _log.Trace3(transformation.Item1);
            }
            _log.Trace3("End list of Associated transformations");
        }

        private static readonly ILogger _log = Logging.Logger.Instance;
    }
}
