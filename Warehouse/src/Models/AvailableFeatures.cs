/*
 * Plain set of switches saying which optional capabilities are enabled. Every flag is false unless
 * set.
 */
namespace Warehouse.Models
{
    public class AvailableFeatures
    {
        public bool Printing { get; set; }

        public bool LicensePlates { get; set; }

        public bool Questionnaires { get; set; }

        public bool ActivitiesSupportBaseUnitOfMeasure { get; set; }

        public bool ItemReferences { get; set; }

        public bool TrackingSetupAvailable { get; set; }
    }
}
