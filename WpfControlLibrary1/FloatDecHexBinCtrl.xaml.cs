/*
 * Keeps one unsigned integer, DecValue, shown as hex text in txtHex and as binary text split over
 * four 8-bit boxes, txtBin3 (high) to txtBin0 (low), and separately keeps a double Value with
 * up/down stepping and a text box. Typing in the hex or binary boxes parses the text into a
 * BitVector sized by Resolution, writes DecValue, and refreshes the other representation. The
 * _changing flag stops those refreshes from re-entering the TextChanged handlers. Setting DecValue
 * or Resolution from outside rebuilds all the text through _SetOtherText. A Value change is copied
 * into ValueProxy, whose callback raises the bubbling ValueChanged event, and a DecValue change
 * raises DecValueChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WpfControlLibrary1;
using System.Windows.Controls.Primitives;
using DortaTor.Common;

namespace WpfControlLibrary1
{
    /// <summary>
    /// Interaction logic for FloatDecHexBinCtrl.xaml
    /// </summary>
    public partial class FloatDecHexBinCtrl : UserControl
    {        
        /// <summary>
        /// Dependency property identifiers, each assigned once in the static constructor below.
        /// </summary>
        public static DependencyProperty ValueProperty;
        public static DependencyProperty ValueProxyProperty;
        public static DependencyProperty MinimumProperty;
        public static DependencyProperty MaximumProperty;
        public static DependencyProperty ResolutionProperty;
        public static DependencyProperty HeaderProperty;
        public static DependencyProperty UnitsProperty;
        public static DependencyProperty DecValueProperty;
        public static DependencyProperty IncrementProperty ;
        public static DependencyProperty ScalarProperty;
        public static DependencyProperty ShowIncrementProperty;        
        
        public static readonly RoutedEvent ValueChangedEvent;
        public static readonly RoutedEvent DecValueChangedEvent;
        /// <summary>
        /// Re-entrancy guard, true while the control writes its own text boxes, so the TextChanged
        /// handlers ignore those writes and _SetOtherText does nothing. In _binaryTextChanged it is
        /// raised before DecValue is set, so OnDecValueChanged cannot rewrite the boxes the user is
        /// typing in.
        /// </summary>
        private bool _changing = false;        

        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy



        static FloatDecHexBinCtrl()
        {
            HeaderProperty = DependencyProperty.Register("Header",
                typeof(string), typeof(FloatDecHexBinCtrl),
                new FrameworkPropertyMetadata(""));

            // Defaults to 0.0; its callback forwards every change into ValueProxy.
            ValueProperty = DependencyProperty.Register("Value",
                typeof(double), typeof(FloatDecHexBinCtrl),
                new FrameworkPropertyMetadata((double)0.0,
                    new PropertyChangedCallback(OnValueChanged)));

            // Its callback raises ValueChanged. WPF runs a changed callback only when the value
            // actually differs, so setting Value to its current value raises no event.
            ValueProxyProperty = DependencyProperty.Register("ValueProxy",
                typeof(double), typeof(FloatDecHexBinCtrl),
                new FrameworkPropertyMetadata((double)0.0,
                    new PropertyChangedCallback(OnValueProxyChanged)));

            MinimumProperty = DependencyProperty.Register("Minimum",
                typeof(double), typeof(FloatDecHexBinCtrl), 
                new FrameworkPropertyMetadata((double)0.0));

            MaximumProperty = DependencyProperty.Register("Maximum",
                typeof(double), typeof(FloatDecHexBinCtrl),
                new FrameworkPropertyMetadata((double)1.0));

            IncrementProperty = DependencyProperty.Register("Increment",
                typeof(double), typeof(FloatDecHexBinCtrl),
                new FrameworkPropertyMetadata((double)1.0));

            // A uint, so at most 32 bits, which matches the four 8-bit binary boxes.
            DecValueProperty = DependencyProperty.Register("DecValue",
                typeof(uint), typeof(FloatDecHexBinCtrl),
                new FrameworkPropertyMetadata((uint)0,
                    new PropertyChangedCallback(OnDecValueChanged)));

            // Defaults to 32 bits; a change rebuilds all text at the new width from the current
            // DecValue.
            ResolutionProperty = DependencyProperty.Register("Resolution",
                typeof(int), typeof(FloatDecHexBinCtrl),
                new FrameworkPropertyMetadata(32, 
                    new PropertyChangedCallback(OnResolutionChanged)));

            UnitsProperty = DependencyProperty.Register("Units",
                typeof(string), typeof(FloatDecHexBinCtrl),
                new FrameworkPropertyMetadata(""));

            ShowIncrementProperty = DependencyProperty.Register("ShowIncrement",
                typeof(bool), typeof(FloatDecHexBinCtrl),
                new FrameworkPropertyMetadata(true));

            // Multiplies Increment for each button click, so Increment 0.5 with Scalar 4 steps by
            // 2.0.
            ScalarProperty = DependencyProperty.Register("Scalar",
                typeof(int), typeof(FloatDecHexBinCtrl),
                new FrameworkPropertyMetadata(1));


            // Handlers receive the old and new double, raised from OnValueProxyChanged.
            ValueChangedEvent =
                    EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                    typeof(RoutedPropertyChangedEventHandler<double>), typeof(FloatDecHexBinCtrl));

            // OnDecValueChanged raises RoutedPropertyChangedEventArgs<uint>, the handler type's
            // argument.
            DecValueChangedEvent =
                    EventManager.RegisterRoutedEvent("DecValueChanged", RoutingStrategy.Bubble,
                    typeof(RoutedPropertyChangedEventHandler<uint>), typeof(FloatDecHexBinCtrl));
        }

        public FloatDecHexBinCtrl()
        {
            // Required to initialize variables
            InitializeComponent();

            // Set text in all boxes            
            _SetOtherText((BitVector)DecValue);

            // Set this controls width to fit all binary boxes
            var widthpattern = txtBin3.Text + "00";
            // Width is measured from txtBin3's text after the constructor's initial fill, plus two
            // extra "0" characters, in that box's font and size.
            var emSize = txtBin3.FontSize;
            var typeface = new Typeface(txtBin3.FontFamily.ToString());
            var ft = new FormattedText(widthpattern,
                System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight, typeface, emSize, Brushes.Black);
            // One padded box width is floored and multiplied by four, one for each binary box, so
            // a measured 61.7 gives a control width of 244.
            this.Width = (Math.Floor(ft.Width)) * 4;    // Make width slighty bigger than REQUIRED.
        }
        
        /// <summary>
        /// Passed as the width of every BitVector built from DecValue or parsed hex. Through the
        /// resulting length, it decides how many binary boxes _SetBinText enables.
        /// </summary>
        public int Resolution
        {            
            get { return (int)GetValue(ResolutionProperty); }
            set { SetValue(ResolutionProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public string Units
        {
            get { return (string)GetValue(UnitsProperty); }
            set { SetValue(UnitsProperty, value); }
        }
        
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set 
            { 
                SetValue(ValueProperty, value);
            }            
        }

        /// <summary>
        /// Mirrors Value and is set only by OnValueChanged. tbFloat restores its text from it when
        /// the typed text is not a valid double.
        /// </summary>
        public double ValueProxy
        {
            get { return (double)GetValue(ValueProxyProperty); }
            set
            {
                SetValue(ValueProxyProperty, value);
            }
        }

        public uint DecValue
        {
            get { return (uint)GetValue(DecValueProperty); }
            set { SetValue(DecValueProperty, value); }
        }
       
        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }
        
        public int Scalar
        {
            get { return (int)GetValue(ScalarProperty); }
            set { SetValue(ScalarProperty, value); }
        }

        public bool ShowIncrement
        {
            get { return (bool)GetValue(ShowIncrementProperty); }
            set { SetValue(ShowIncrementProperty, value); }
        }
        
        private void AdjValue()
        {
        }
        
        /// <summary>
        /// Builds the digits into a 64-slot array from its right end, one remainder of division by
        /// 2 at a time, then joins all 64 slots and trims leading zeros. For example, 6 leaves
        /// ...0110 and returns "110". For zero, the single written slot is 0 and the result is an
        /// empty string.
        /// </summary>
        private string DecToBinStr(ulong iDec)
        {
            string BinStr = "";    ulong[] ulBin = new ulong[64];
            ulong i = 64;
            do
            {
                ulong uj = iDec % 2;                
                ulBin[--i] = uj;
                iDec /= 2;
            } while (iDec > 0);

            for (int k = 0; (k <= (int)ulBin.Length - 1); k++)
            {
                BinStr = (BinStr + ulBin.GetValue(k));
            }
            BinStr = BinStr.TrimStart(new Char[] { '0' });
            return BinStr;
        }


        /// <summary>
        /// Walks from the rightmost character, adding the current power of two for each '1'. Any
        /// other character counts as 0 but still takes a bit position, so "1a1" gives 5. Past 64
        /// characters the shifted weight becomes zero and further-left digits add nothing.
        /// </summary>
        private ulong BinStrToDec(string binnum)
        {
            ulong val = 0;
            ulong dec = 1;
            for (int i = binnum.Length - 1; i >= 0; i--)
            {
                if (binnum[i] == '1') val += dec;
                dec <<= 1;
            }
            return val;
        }

        /// <summary>
        /// Steps up by Increment times Scalar. Going past Maximum wraps to Minimum plus the
        /// overshoot less one Increment. With Minimum 0, Maximum 10, Increment 1 and Scalar 1, the
        /// value 10 becomes 11, then 0.
        /// </summary>
        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            double newVal = Value + (Increment * Scalar);
            if (newVal <= Maximum)
                Value = newVal;
            else
                Value = Minimum + newVal - Maximum - Increment;        
        }

        /// <summary>
        /// Mirror of the up step. With Minimum 0, Maximum 10 and Increment 1, the value 0 becomes
        /// -1, then 10 - 1 + 1 = 10.
        /// </summary>
        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            double newVal = Value - (Increment * Scalar);
            if (newVal >= Minimum)
                Value = newVal;
            else
                Value = Maximum - (Minimum - newVal) + Increment;            
        }
              

        /// <summary>
        /// Rebuilds the text from DecValue using the new Resolution. It has no effect while
        /// _changing is set.
        /// </summary>
        private static void OnResolutionChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Reset all text to current value
            var fdhBWCtl = (FloatDecHexBinCtrl)sender;
            BitVector bv = new BitVector((int)e.NewValue, fdhBWCtl.DecValue);
            fdhBWCtl._SetOtherText(bv);            
        }

        /// <summary>
        /// Refreshes all text first, which is skipped when a text handler set DecValue, then raises
        /// DecValueChanged with the old and new uint.
        /// </summary>
        private static void OnDecValueChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Reset all text to current value
            var fdhbwCtl = (FloatDecHexBinCtrl)sender;
            BitVector bv = new BitVector(fdhbwCtl.Resolution, (uint)e.NewValue);
            fdhbwCtl._SetOtherText(bv);

            // Generate the routed event for the DecValueChanged event
            RoutedPropertyChangedEventArgs<uint> args = new RoutedPropertyChangedEventArgs<uint>((uint)e.OldValue,
                (uint)e.NewValue);
            args.RoutedEvent = FloatDecHexBinCtrl.DecValueChangedEvent;
            fdhbwCtl.RaiseEvent(args);
        }

        /// <summary>
        /// Raises no event itself; the event comes from the ValueProxy callback that this
        /// assignment triggers.
        /// </summary>
        private static void OnValueChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            var fdhBWCtl = (FloatDecHexBinCtrl)sender;
            fdhBWCtl._SetProxyText((double)e.NewValue);
        }

        private static void OnValueProxyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Generate the routed event for the ValueChanged event
            var fdhBWCtl = (FloatDecHexBinCtrl)sender;
            RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>((double)e.OldValue,
                (double)e.NewValue);
            args.RoutedEvent = FloatDecHexBinCtrl.ValueChangedEvent;
            fdhBWCtl.RaiseEvent(args);
        }

        /// <summary>
        /// Reads the four boxes as base-2, 8-wide vectors, combines them from txtBin3 down to
        /// txtBin0, and resizes the result to Resolution before writing DecValue and the hex box.
        /// The binary boxes keep the text as typed. Any parse failure, such as partial input,
        /// leaves DecValue unchanged until the text parses.
        /// </summary>
        private void _binaryTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_changing == false)
                {
                    // Validate all text is valid and generate bitvector based on it
                    BitVector bvBin3 = BitVector.Parse(txtBin3.Text, 2, 8);
                    BitVector bvBin2 = BitVector.Parse(txtBin2.Text, 2, 8);
                    BitVector bvBin1 = BitVector.Parse(txtBin1.Text, 2, 8);
                    BitVector bvBin0 = BitVector.Parse(txtBin0.Text, 2, 8);
                    BitVector bvNew = new BitVector(Resolution, (bvBin3 + bvBin2 + bvBin1 + bvBin0));

                    _changing = true;
                    DecValue = (uint)bvNew;
                    _SetHexText(bvNew);                            
                    _changing = false;
                }
            }
            catch (Exception)
            {
                // A failure while the guard is raised must not leave later edits ignored.
                _changing = false;
            }
        }

        /// <summary>
        /// On leaving a binary box, it reparses the four boxes and rewrites both hex and binary
        /// text in canonical form. It does not set DecValue; the TextChanged handler has already
        /// done that for valid text. Invalid text is left as typed.
        /// </summary>
        private void _binaryLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // Validate all text is valid and generate bitvector based on it
                BitVector bvBin3 = BitVector.Parse(txtBin3.Text, 2, 8);
                BitVector bvBin2 = BitVector.Parse(txtBin2.Text, 2, 8);
                BitVector bvBin1 = BitVector.Parse(txtBin1.Text, 2, 8);
                BitVector bvBin0 = BitVector.Parse(txtBin0.Text, 2, 8);
                BitVector bvNew = new BitVector(Resolution, (bvBin3 + bvBin2 + bvBin1 + bvBin0));     
                _SetOtherText(bvNew);                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Parses txtHex at Resolution width, then updates DecValue and the binary boxes but leaves
        /// txtHex as typed. Parse errors are swallowed.
        /// </summary>
        private void _hexTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_changing == false)
                {
                    // Validate all text is valid and generate bitvector based on it
                    BitVector bvHex = BitVector.Parse(txtHex.Text, 16, Resolution);
                    
                    _changing = true;
                    DecValue = (uint)bvHex;
                    _SetBinText(bvHex);                    
                    _changing = false;
                }
            }
            catch (Exception)
            {
                // A failure while the guard is raised must not leave later edits ignored.
                _changing = false;
            }
        }

        /// <summary>
        /// On leaving the hex box, it rewrites hex and binary text from a fresh parse, reformatting
        /// what was typed. Unparseable text is left untouched.
        /// </summary>
        private void _hexLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // Validate all text is valid and generate bitvector based on it
                BitVector bvHex = BitVector.Parse(txtHex.Text, 16, Resolution);
                _SetOtherText(bvHex);                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writing the boxes fires their TextChanged handlers. Raising the flag first makes those
        /// handlers skip, so a refresh never feeds back into DecValue.
        /// </summary>
        private void _SetOtherText(BitVector bv)
        {
            if (_changing == false)
            {
                _changing = true;
                _SetHexText(bv);
                _SetBinText(bv);                
                _changing = false;
            }
        }

        private void _SetProxyText(double value)
        {
            ValueProxy = value;
        }

        private void _SetHexText(BitVector bv)
        {
            txtHex.Text = bv.ToString(16);
        }
        
        /// <summary>
        /// Set binary text box based on input
        /// </summary>
        /// <param name="bv"></param>
        private void _SetBinText(BitVector bv)
        {
            // Fills boxes from the low byte upward according to the vector length; boxes above
            // that length are disabled and emptied. The indexer is given high then low bit
            // positions, so a 12-bit vector puts bits 11..8 in txtBin1 and bits 7..0 in txtBin0.
            // The top box always receives whatever bits remain above its byte boundary.
            if (bv.Length <= 8)
            {
                txtBin3.IsEnabled = false;
                txtBin2.IsEnabled = false;
                txtBin1.IsEnabled = false;
                txtBin3.Text = "";
                txtBin2.Text = "";
                txtBin1.Text = "";
                txtBin0.Text = bv.ToString(2);
            }
            else if (bv.Length <= 16)
            {
                txtBin3.IsEnabled = false;
                txtBin2.IsEnabled = false;
                txtBin3.Text = "";
                txtBin2.Text = "";
                txtBin1.IsEnabled = true;
                txtBin1.Text = bv[bv.Length - 1, 8].ToString(2);
                txtBin0.Text = bv[7, 0].ToString(2);
            }
            else if (bv.Length <= 24)
            {
                txtBin3.IsEnabled = false;
                txtBin3.Text = "";
                txtBin2.IsEnabled = true;
                txtBin1.IsEnabled = true;
                txtBin2.Text = bv[bv.Length - 1, 16].ToString(2);
                txtBin1.Text = bv[15, 8].ToString(2);
                txtBin0.Text = bv[7, 0].ToString(2);
            }
            else
            {
                txtBin3.IsEnabled = true;
                txtBin2.IsEnabled = true;
                txtBin1.IsEnabled = true;
                txtBin3.Text = bv[bv.Length - 1, 24].ToString(2);
                txtBin2.Text = bv[23, 16].ToString(2);
                txtBin1.Text = bv[15, 8].ToString(2);
                txtBin0.Text = bv[7, 0].ToString(2);
            }
        }

        /// <summary>
        /// Only Enter commits. Valid text becomes Value, while invalid text is replaced by
        /// ValueProxy with nine decimals. TryParse uses the current culture, so the decimal
        /// separator depends on it.
        /// </summary>
        private void tbFloat_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Make sure text is a valid double  
                double val;
                if (double.TryParse(tbFloat.Text, out val))
                {
                    Value = val;
                }
                else
                {
                    tbFloat.Text = ValueProxy.ToString("F9");
                }
            }
        }

        /// <summary>
        /// Applies the same commit-or-restore rule as Enter whenever tbFloat loses keyboard focus.
        /// </summary>
        private void tbFloat_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Make sure text is a valid double
            double val;
            if (double.TryParse(tbFloat.Text, out val))
            {
                Value = val;
            }
            else
            {
                tbFloat.Text = ValueProxy.ToString("F9");
            }
        }    
    }
}
