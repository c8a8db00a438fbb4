/*
 * Builds the device's object graph once, at construction. It loads a memory map from the
 * configured register-map file, creates the product from a DDS product family, and picks out its
 * SPI and GPIO protocols. The GPIO pin groups are indexed by ID. That dictionary, the memory map
 * and one ControllerViewModel are then shared by every feature model and view model, and all
 * register and port traffic goes through that controller. A few models are linked afterwards
 * through properties rather than constructor arguments. AttachHandlers and RemoveHandlers connect
 * or detach the protocol handlers and refresh the controller's port list.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AD9914.Commands;
using AD9914.Messages;
using AD9914.Registers;
using AD9914.Models;

using DortaTor.Common;
using DortaTor.Common.DataFields;
using DortaTor.Common.BitFields;
using DortaTor.Hardware.Ports;

using DortaTor.Dds.Products;
using DortaTor.Hardware.Protocols.Spi;
using DortaTor.Hardware.Protocols.Gpio;

namespace AD9914.ViewModels
{
    public class AD9914ViewModel : Models.ModelBase
    {
        public AD9914ViewModel(ConfigurationViewModel configuration)
            : base("AD9914")
        {
            // Path.Combine puts a relative RegisterMapUri beside the entry assembly's folder, so
            // "map.xml" loads from the executable's directory. An absolute RegisterMapUri is
            // returned unchanged.
            MemoryMap memoryMap = new MemoryMap(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), configuration.RegisterMapUri));
            Dictionary<string, PinGroup> pinGroups = new Dictionary<string, PinGroup>();

            ProductFamily = new DdsProductFamily();
            Product = ProductFamily.CreateProduct("AD9914");

            // GetType().Equals matches only the exact type, not subclasses. First throws
            // InvalidOperationException if the product has no protocol of exactly that type; the
            // same holds for the GPIO lookup below.
            SpiProtocol = Product.Protocols.Where(p => p.GetType().Equals(typeof(DdsSpiProtocol))).Select(p => p as DdsSpiProtocol).First();
            GpioProtocol = Product.Protocols.Where(p => p.GetType().Equals(typeof(GpioProtocol))).Select(p => p as GpioProtocol).First();

            foreach (PinGroup pg in GpioProtocol.PinGroups)
            {
                // Dictionary.Add throws ArgumentException on a repeated ID, so pin group IDs must
                // be unique within the GPIO protocol.
                pinGroups.Add(pg.ID, pg);
            }

            // The controller is created before any model because the models route register and
            // port access through it. It wraps fresh register and port controllers from the two
            // protocols.
            ControllerViewModel = new ControllerViewModel(memoryMap, pinGroups, SpiProtocol.CreateRegisterController(), GpioProtocol.CreatePortController());
            PllModel = new PllModel(memoryMap, ControllerViewModel);
            SystemClockModel = new SystemClockModel(memoryMap, ControllerViewModel);
            // PllModel must exist before this link, and SystemClockModel must exist before
            // ModulusModel, DigitalRampModel and ProfileModeModel receive it below.
            SystemClockModel.PllModel = PllModel;
            RegisterMapViewModel = new RegisterMapViewModel(memoryMap, ControllerViewModel);
            RegisterAccessViewModel = new RegisterAccessViewModel(memoryMap, ControllerViewModel);
            PinControlViewModel = new PinControlViewModel(pinGroups);
            ParallelPortModel = new ParallelPortModel(memoryMap);
            AuxiliaryModel = new AuxiliaryModel(memoryMap);
            IOControlModel = new IOControlModel(memoryMap);
            PowerDownModel = new PowerDownModel(memoryMap);
            OskModel = new OskModel(memoryMap, pinGroups);
            MultiChipSyncModel = new MultiChipSyncModel(memoryMap);
            BiasModel = new BiasModel(memoryMap);
            ClockCalibrationModel = new ClockCalibrationModel(memoryMap);
            // Construction order follows the dependencies: ModulusModel takes SystemClockModel,
            // DigitalRampModel takes ModulusModel, and ProfileModeModel takes both of those.
            ModulusModel = new ModulusModel(memoryMap, SystemClockModel);
            DigitalRampModel = new DigitalRampModel(memoryMap, pinGroups, ModulusModel);
            DigitalRampModel.SystemClockModel = SystemClockModel;
            ProfileModeModel = new ProfileModeModel(memoryMap, pinGroups, DigitalRampModel, ModulusModel);
            ProfileModeModel.SystemClockModel = SystemClockModel;

            DetermineProduct();
        }

        public ControllerViewModel ControllerViewModel { get; private set; }
        public RegisterMapViewModel RegisterMapViewModel { get; private set; }
        public RegisterAccessViewModel RegisterAccessViewModel { get; private set; }
        public PinControlViewModel PinControlViewModel { get; private set; }
        public PllModel PllModel { get; private set; }
        public AuxiliaryModel AuxiliaryModel { get; private set; }
        public IOControlModel IOControlModel { get; private set; }
        public MultiChipSyncModel MultiChipSyncModel { get; private set; }
        public OskModel OskModel { get; private set; }
        public ParallelPortModel ParallelPortModel { get; private set; }
        public PowerDownModel PowerDownModel { get; private set; }
        public BiasModel BiasModel { get; private set; }
        public ClockCalibrationModel ClockCalibrationModel { get; private set; }
        public SystemClockModel SystemClockModel { get; private set; }
        public ProfileModeModel ProfileModeModel { get; private set; }
        public DigitalRampModel DigitalRampModel { get; private set; }
        public ModulusModel ModulusModel { get; private set; }
        public DdsSpiProtocol SpiProtocol { get; private set; }
        public GpioProtocol GpioProtocol { get; private set; }
        public DortaTor.Hardware.Products.ProductFamily ProductFamily { get; private set; }
        public DortaTor.Hardware.Products.Product Product { get; private set; }

        private void DetermineProduct()
        {
        }

        /// <summary>
        /// A null factory is treated as a request to detach and falls through to RemoveHandlers.
        /// Otherwise the controller adopts the GPIO ports, which subscribes it to their changes.
        /// Reset then pulses the reset pin and reads back all registers, so the software map
        /// reflects the part.
        /// </summary>
        public void AttachHandlers(DortaTor.Hardware.Protocols.IProtocolHandlerFactory handlerFactory)
        {
            if (handlerFactory != null)
            {
                foreach (DortaTor.Hardware.Protocols.IProtocol prot in Product.Protocols)
                {
                    prot.AttachHandler(handlerFactory);
                }
                ControllerViewModel.Ports = GpioProtocol.Ports;
                ControllerViewModel.Reset();
            }
            else
            {
                RemoveHandlers();
            }
        }

        /// <summary>
        /// Ports is reassigned after the handlers are removed. This unsubscribes the controller
        /// from the old port objects and takes whatever the protocol now exposes; a null value
        /// becomes an empty array inside the setter.
        /// </summary>
        public void RemoveHandlers()
        {
            foreach (DortaTor.Hardware.Protocols.IProtocol prot in Product.Protocols)
            {
                prot.RemoveHandler();
            }
            ControllerViewModel.Ports = GpioProtocol.Ports;
        }

    }
}
