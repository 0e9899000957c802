/*
 * Builds a fresh processing model for each deliverset and routes the session's calls into it.
 * OpenDeliverset wires the page imposers and sheet actors through CreateModel, keeps the head
 * imposer as the consumer of deliverset calls, and wraps the model's last location in a Simulator
 * that answers GetNextSheet and GetNextSpread. Pages therefore enter through AddPdlPage and
 * CloseDeliverset, and sheets are read out of the Simulator. OpenDeliverset must run first, since
 * the other methods use the fields it sets.
 */
using System;
using Ixvera.Dorronex.Sheela.Lib.IFaces;
using Ixvera.Dorronex.Sheela.Lib.Extractor;
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Imposers;
using Ixvera.Dorronex.Sheela.Actions;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;
using Ixvera.Dorronex.Sheela.Lib.ParameterConverters;
using Action = Ixvera.Dorronex.Sheela.Lib.Simulator.Actions.Action;

namespace Ixvera.Dorronex.Sheela.Lib
{
    internal class SheetSession : ISheetSession, IDeliverSetConsumer, ISheetProducer
    {
        /// <summary>
        /// Invoked once per OpenDeliverset, so the actor configuration follows that deliverset's
        /// and job's settings.
        /// </summary>
        private readonly Func<JobSettings, DeliversetSettings, IActorConfigurator> _configuratorFactory;

        /// <summary>
        /// Both are replaced on every OpenDeliverset and are null before the first call.
        /// </summary>
        private ISheetProducer sheetProducer;
        private IDeliverSetConsumer deliverSetConsumer;

        public SheetSession(Func<JobSettings, DeliversetSettings, IActorConfigurator> configuratorFactory)
        {
            _configuratorFactory = configuratorFactory;
        }

        /// <summary>
        /// Builds two chains. Pages flow from toChimney through the imposers into toProject, joined
        /// by PlacementQueues, and sheet parts flow from toPick through the actions into toProject,
        /// joined by Locations. toProject ends both chains; its own output Location comes back as
        /// lastLocation, and toChimney comes back as the entry point for deliverset calls.
        /// </summary>
        private void CreateModel(IActorConfigurator configurator, IActionLog actionLog,
                                ISheetCreator sheetCreator, DeliversetSettings deliversetSettings, 
                                out IInputLocation lastLocation, out IDeliverSetConsumer pageConsumer)
        {
            ISheetPartProducer toPick = new ToPick(actionLog, sheetCreator, configurator.Pick.CreateSheetPartParameterConverter());
            // Each optional step is wrapped together with its enabled flag and is still linked
            // into the chain below, so the chain's shape does not depend on the configuration.
            Actor toPrePunched = Optional.CreateOptionalSheetPartActor(new ToPunch(actionLog, configurator.PrePunched.CreateSheetPartParameterConverter()), configurator.PrePunched.Enabled());
            Actor toPrint = new ToPrint(actionLog, configurator.Print.CreateSheetPartParameterConverter());
            Actor toPunch = Optional.CreateOptionalSheetPartActor(new ToPunch(actionLog, configurator.Punch.CreateSheetPartParameterConverter()), configurator.Punch.Enabled());
            Actor toStitch = Optional.CreateOptionalActor(new ToStitch(actionLog, configurator.Stitch.CreateSheetPartParameterConverter()), configurator.Stitch.Enabled());
            Actor toSheetFold = Optional.CreateOptionalSheetPartActor(new ToSheetFold(actionLog, configurator.SheetFold.CreateSheetPartParameterConverter()), configurator.SheetFold.Enabled());
            Actor toFold = Optional.CreateOptionalActor(new ToFold(actionLog, configurator.Fold.CreateSheetPartParameterConverter()), configurator.Fold.Enabled());
            // Trim is built twice from the same converter section but with separate before-cut and
            // after-cut enable flags.
            Actor toTrimBeforeCut = Optional.CreateOptionalActor(new ToTrim(actionLog, configurator.Trim.CreateSheetPartParameterConverter()), configurator.Trim.EnabledBeforeCut());
            Actor toCutHorizontal = Optional.CreateOptionalActor(new ToCut(actionLog, configurator.CutHorizontal.CreateOrderLinkParameterConverter(), configurator.CutHorizontal.CreateSheetPartParameterConverter()), configurator.CutHorizontal.Enabled());
            Actor toCutVertical = Optional.CreateOptionalActor(new ToCut(actionLog, configurator.CutVertical.CreateOrderLinkParameterConverter(), configurator.CutVertical.CreateSheetPartParameterConverter()), configurator.CutVertical.Enabled());
            Actor toOrientateIfNeededSameUpFlipped = Optional.CreateOptionalActor(new ToOrientate(actionLog, configurator.OrientateSameUpFlipped.InitializeParametersSupplier(), configurator.OrientateSameUpFlipped.CreateSheetPartParameterConverter(), configurator.OrientateSameUpFlipped.CreateOrderLinkParameterConverter(), null), configurator.OrientateSameUpFlipped.Enabled());
            Actor toTrimAfterCut = Optional.CreateOptionalActor(new ToTrim(actionLog, configurator.Trim.CreateSheetPartParameterConverter()), configurator.Trim.EnabledAfterCut());
            Actor toOrientateIfNeededFoldedge = Optional.CreateOptionalActor(new ToOrientate(actionLog, configurator.OrientateFoldEdge.InitializeParametersSupplier(), configurator.OrientateFoldEdge.CreateSheetPartParameterConverter(), configurator.OrientateFoldEdge.CreateOrderLinkParameterConverter(), null), configurator.OrientateFoldEdge.Enabled());
            ToProject toProject = new ToProject(actionLog, configurator.Project.CreateSheetPartParameterConverter());
            SinglePagePlacer toChimney = new SinglePagePlacer(actionLog, configurator.PageChimney.CreateAlignmentBoxSupplier(), configurator.PageChimney.CreateMarginEraseBoxSupplier());
            // The imposers are linked in the order below, and that order decides the sequence page
            // placements pass through.
            AbstractImposer mapperRotatePage = new RotatePageImposer();
            AbstractImposer mapperAlignmentAndZooming = new AlignmentAndZoomingImposer(deliversetSettings, configurator.PageChimney.CreateAlignmentBoxSupplier());
            AbstractImposer mapperMultipleUpOrientation = new MultipleUpOrientationImposer(deliversetSettings);
            AbstractImposer mapperMultipleUp = new MultipleUpImposer(deliversetSettings);
            AbstractImposer mapperOrientation = new OrientationImposer(deliversetSettings);
            AbstractImposer mapperCover = new CoverImposer(configurator.PageChimney.CreateCoverParameterSupplier());
            AbstractImposer mapperPlexity = new PlexityImposer();

            // Each link gets its own new PlacementQueue, so every imposer has a private input
            // queue and notifies only its direct successor.
            LinkImposers(toChimney, mapperRotatePage);
            LinkImposers(mapperRotatePage, mapperAlignmentAndZooming);
            LinkImposers(mapperAlignmentAndZooming, mapperMultipleUpOrientation);
            LinkImposers(mapperMultipleUpOrientation, mapperMultipleUp);
            LinkImposers(mapperMultipleUp, mapperOrientation);
            LinkImposers(mapperOrientation, mapperCover);
            LinkImposers(mapperCover, mapperPlexity);
            LinkImposers(mapperPlexity, toProject);

            // Every middle actor, enabled or not, is wrapped in a named Action, and LinkActions
            // chains these Actions; only toPick and toProject are linked directly.
            Action actionToPrint = new Action("ToPrint", toPrint);
            Action actionToPunch = new Action("ToPunch", toPunch);
            Action actionToPrePunch = new Action("ToPrePunch", toPrePunched);
            Action actionToStitch = new Action("ToStitch", toStitch);
            Action actionToSheetFold = new Action("ToSheetFold", toSheetFold);
            Action actionToFold = new Action("ToFold", toFold);
            Action actionToTrimBeforeCut = new Action("ToTrimBeforeCut", toTrimBeforeCut);
            Action actionToCutHorizontal = new Action("ToCutHorizontal", toCutHorizontal);
            Action actionToCutVertical = new Action("ToCutVertical", toCutVertical);
            Action actionToOrientateIfNeededSameUpFlipped = new Action("ToOrientateSameUpFlipped", toOrientateIfNeededSameUpFlipped);
            Action actionToTrimAfterCut = new Action("ToTrimAfterCut", toTrimAfterCut);
            Action actionToOrientateIfNeededFoldEdge = new Action("ToOrientateFoldEdge", toOrientateIfNeededFoldedge);

            // This order sets how sheet parts are processed, and it differs from the creation
            // order above: pre-punch comes before print.
            LinkActions(toPick, actionToPrePunch);
            LinkActions(actionToPrePunch, actionToPrint);
            LinkActions(actionToPrint, actionToPunch);
            LinkActions(actionToPunch, actionToStitch);
            LinkActions(actionToStitch, actionToSheetFold);
            LinkActions(actionToSheetFold, actionToFold);
            LinkActions(actionToFold, actionToTrimBeforeCut);
            LinkActions(actionToTrimBeforeCut, actionToCutHorizontal);
            LinkActions(actionToCutHorizontal, actionToCutVertical);
            LinkActions(actionToCutVertical, actionToOrientateIfNeededSameUpFlipped);
            LinkActions(actionToOrientateIfNeededSameUpFlipped, actionToTrimAfterCut);
            LinkActions(actionToTrimAfterCut, actionToOrientateIfNeededFoldEdge);
            LinkActions(actionToOrientateIfNeededFoldEdge, toProject);

            // toProject's output Location is linked to no consumer here; it is handed out as
            // lastLocation for the Simulator.
            Location toProjectLocation = new Location(toProject);
            toProject.SetOutputLocation(toProjectLocation);

            pageConsumer = toChimney;
            lastLocation = toProjectLocation;
        }

        private void LinkActions(ISheetPartProducer left, ISheetPartConsumer right)
        {
            // Both ends share one Location created from the producer, so the consumer's input is
            // the producer's output.
            Location location = new Location(left);
            left.SetOutputLocation(location);
            right.SetInputLocation(location);
        }

        private void LinkImposers(IPlacementProducer producer, IPlacementConsumer consumer)
        {
            // The queue is built around the consumer, so every Enqueue by the producer triggers
            // the consumer's NewPlacementsAvailable.
            var queue = new PlacementQueue(consumer);
            producer.OutputQueue = queue;
            consumer.InputQueue = queue;
        }

        public void OpenDeliverset(bool firstSetOfJob, DeliversetSettings deliversetSettings, JobSettings jobSettings)
        {
            // Runs before anything is built, so every object created below receives jobSettings in
            // its updated state.
            jobSettings.UpdatePageNumberCounter(deliversetSettings);

            // The extractor serves as the action log for every actor in the model, and its bar
            // conversion is set before the model is built.
            Extractor.Extractor extractor = new Extractor.Extractor();
            var barPolicies = new BarPolicies(PrintedFacesQuery.Create());
            extractor.BarSpecToAttributes = new BarSpecToAttributesConverter(barPolicies.BarSpecToAttributes);

            // The same factory is passed to ToPick as its sheet creator and to the Simulator.
            SheetFactory sheetFactory = new SheetFactory(deliversetSettings);
            CreateModel(_configuratorFactory(jobSettings, deliversetSettings), extractor, sheetFactory, deliversetSettings, out var lastLocation, out deliverSetConsumer);
            sheetProducer = new Simulator.Simulator(lastLocation, sheetFactory);

            // The open is passed on only after the model exists, reaching toChimney at the head of
            // the imposer chain.
            deliverSetConsumer.OpenDeliverset(firstSetOfJob, deliversetSettings, jobSettings);
        }

        public void AddPdlPage(PdlPageSettings pdlPageSettings)
        {
            // Pages go straight into the imposer chain of the most recently opened deliverset.
            deliverSetConsumer.AddPdlPage(pdlPageSettings);
        }

        public void CloseDeliverset(bool lastSetOfJob)
        {
            deliverSetConsumer.CloseDeliverset(lastSetOfJob);
        }

        public SheetResult GetNextSheet()
        {
            return sheetProducer.GetNextSheet();
        }

        public SpreadResult GetNextSpread()
        {
            return sheetProducer.GetNextSpread();
        }
    }
}
