/*
 * Describes the family of DDS evaluation boards and keeps its list of connected boards current.
 * The constructor reads the embedded DdsEvalFamily.xml resource and turns each EvalBoardInfo
 * element under HardwareInfoList into a board description. It also collects the vendor and product
 * IDs of those descriptions into two parallel arrays. Refresh passes those arrays to the native
 * search, rebuilds ConnectedList from the handles returned, and pairs each handle with a
 * description by product ID.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

using DortaTor.Common;
using DortaTor.Hardware;
using DortaTor.Hardware.Peripheral;
using DortaTor.Hardware.Peripheral.Usb;

namespace DortaTor.Dds.Hardware
{
   public class DdsEvalFamily : PeripheralFamily
   {
      #region Constructors ____________________________________________________
      public DdsEvalFamily(XElement elem)
         : base(new PeripheralFamilyInfo("DDS_EVB", "DDS Evaluation Boards", ""))
      {
         // GetManifestResourceStream scopes the resource name by the namespace of DdsEvalFamily,
         // so the XML must be embedded under that namespace.
         Assembly assembly = Assembly.GetAssembly(typeof(DdsEvalFamily));
         using Stream stream = assembly.GetManifestResourceStream(typeof(DdsEvalFamily), "DdsEvalFamily.xml");
         using XmlReader reader = XmlReader.Create(stream);

         XElement hardwareFamilyElement = XElement.Load(reader);

         if (hardwareFamilyElement != null)
         {
            XElement hardwareInfoList = hardwareFamilyElement.Element("HardwareInfoList");

            HardwareInfoList.AddRange(hardwareInfoList.Elements("EvalBoardInfo")
               .Select(e => new DdsEvalBoard.EvalBoardInfo(this, e) as IHardwareInfo));
         }

         // Index i of _vids and _pids describes the same board, and the native search receives
         // both arrays with one shared length.
         _vids = AllHardwareInfo.Select(ebi => (ebi as UsbHardwareInfo).VendorID).ToArray();
         _pids = AllHardwareInfo.Select(ebi => (ebi as UsbHardwareInfo).ProductID).ToArray();
      }
      #endregion ______________________________________________________________

      #region PeripheralFamily Overrides _______________________________________
      protected override void Refresh()
      {
         int[] handles = Imports.RaldarenDdsEval.FindHardware(_vids, _pids);

         // Cleared before the loop, so boards gone since the last refresh are dropped and every
         // board found now is created afresh.
         ConnectedList.Clear();

         foreach (int handle in handles)
         {
            int productId = Imports.RaldarenDdsEval.GetProductID(handle);

            // Matching uses the product ID alone. If two descriptions share a product ID, the
            // first in list order wins.
            var hardwareInfo = AllHardwareInfo.Where(info =>
                  (info as DdsEvalBoard.EvalBoardInfo).ProductID.Equals(productId))
               .Select(info => info as DdsEvalBoard.EvalBoardInfo)
               .FirstOrDefault();

            // A handle whose product ID matches no description is skipped and never appears in
            // ConnectedList.
            if (hardwareInfo != null)
            {
               // Each new board runs firmware initialisation in its constructor, so every Refresh
               // re-initialises all boards it finds.
               DdsEvalBoard evalBoard = new DdsEvalBoard(handle, hardwareInfo);
               ConnectedList.Add(evalBoard);
            }
         }
      }
      #endregion PeripheralFamily Overrides ____________________________________

      #region Private Data Members ____________________________________________
      private int[] _vids;
      private int[] _pids;
      #endregion ______________________________________________________________
   }
}
