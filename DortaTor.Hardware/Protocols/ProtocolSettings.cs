/*
 * Base for protocol settings that lets subclasses raise PropertyChanged; protocol classes
 * subscribe to it to reapply settings to their handler.
 */
using System.ComponentModel;

using DortaTor.Common;

namespace DortaTor.Hardware.Protocols {
  public abstract class ProtocolSettings : INotifyPropertyChanged {

    protected ProtocolSettings() {
    }

    protected virtual void OnPropertyChanged(PropertyChangedEventArgs e) {
      if (PropertyChanged != null) {
        PropertyChanged(this, e);
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }

}
