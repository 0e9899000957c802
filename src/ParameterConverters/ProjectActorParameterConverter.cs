/*
 * Gives the project actor, for each sheet part, the job's reference sheet-part size, its page
 * number counter and the delivery set's page number. Tab media is measured without its tab.
 */
using Ixvera.Dorronex.Sheela.Lib.Objects;
using Ixvera.Dorronex.Sheela.Lib.Simulator.Actions;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib.ParameterConverters
{
    internal class ProjectActorParameterConverter
    {
        private readonly JobSettings _jobSettings;
        private readonly DeliversetSettings _deliversetSettings;

        public ProjectActorParameterConverter(JobSettings jobSettings, DeliversetSettings deliversetSettings)
        {
            _jobSettings = jobSettings;
            _deliversetSettings = deliversetSettings;
        }

        public ProjectActorSheetPartParametersSupplier CreateSheetPartParameterConverter()
        {
            return new ProjectActorSheetPartParametersSupplier(sheetPart =>
            {
                // The job settings are updated from this part's tab-free size before the reference
                // size is read back, so the returned size is whatever the job holds after that
                // call.
                var sheetPartSize = SizeExcludingTab(sheetPart);
                _jobSettings.UpdateJobReferenceSheetPartSizeOnlyOnce(sheetPartSize);
                return new ProjectActorSheetPartParameters(_jobSettings.ReferenceSheetPartSize, _jobSettings.PageNumberCounter, _deliversetSettings.PageNumber);
            }
                );
        }

        public static Size SizeExcludingTab(SheetPart sheetPart)
        {
            var sheetPartSize = sheetPart.Size;

            if (sheetPart.SheetSettings.MediaDescription.HasTab())
            {
                // Only a part that fills the whole tab media, upright or turned, is reduced. For
                // example, with media of 225 by 297 whose tab-free size is 210 by 297, a part of
                // 297 by 225 gives 297 by 210.
                if (sheetPart.Size == sheetPart.SheetSettings.MediaDescription.Size || sheetPart.Size.Swapped() == sheetPart.SheetSettings.MediaDescription.Size)
                {
                    sheetPartSize = sheetPart.SheetSettings.MediaDescription.SizeExcludingTab();
                    if (sheetPart.Size.Swapped() == sheetPart.SheetSettings.MediaDescription.Size)
                    {
                        sheetPartSize = sheetPartSize.Swapped();
                    }
                }
            }

            return sheetPartSize;
        }
    }
}
