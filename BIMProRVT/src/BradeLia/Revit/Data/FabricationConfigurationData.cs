using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace BradeLia.Revit.Data
{
    /// <summary>
    /// The buttons of the fabrication services of one document, read once per service and kept for
    /// as long as the document lives.
    /// </summary>
    internal class FabricationConfigurationData
    {
        private static readonly ConditionalWeakTable<Document, FabricationConfigurationData> _instances = new ConditionalWeakTable<Document, FabricationConfigurationData>();

        private readonly Dictionary<int, List<FabricationServiceButtonData>> _buttonsByServiceId = new Dictionary<int, List<FabricationServiceButtonData>>();

        private FabricationConfigurationData(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        /// <summary>
        /// The data of the given document, made on first use.
        /// </summary>
        public static FabricationConfigurationData Instance(Document document)
        {
            return _instances.GetValue(document, x => new FabricationConfigurationData(x));
        }

        /// <summary>
        /// Every button of every palette of the service, in palette order.
        /// </summary>
        public IEnumerable<FabricationServiceButtonData> GetFabricationServiceButtons(FabricationService service)
        {
            if (service == null)
            {
                return new List<FabricationServiceButtonData>();
            }

            if (!_buttonsByServiceId.TryGetValue(service.ServiceId, out var buttons))
            {
                buttons = new List<FabricationServiceButtonData>();
                for (int palette = 0; palette < service.PaletteCount; palette++)
                {
                    for (int index = 0; index < service.GetButtonCount(palette); index++)
                    {
                        var button = service.GetButton(palette, index);
                        if (button != null)
                        {
                            buttons.Add(new FabricationServiceButtonData(button, palette));
                        }
                    }
                }
                _buttonsByServiceId[service.ServiceId] = buttons;
            }

            return buttons.ToList();
        }
    }

    /// <summary>
    /// A fabrication service button, with what is read from it.
    /// </summary>
    internal class FabricationServiceButtonData
    {
        public FabricationServiceButtonData(FabricationServiceButton button, int paletteIndex)
        {
            Button = button;
            PaletteIndex = paletteIndex;
            Name = button.Name;
            IsAHanger = button.IsAHanger;
        }

        public FabricationServiceButton Button { get; }

        public int PaletteIndex { get; }

        public string Name { get; }

        public bool IsAHanger { get; }
    }
}
