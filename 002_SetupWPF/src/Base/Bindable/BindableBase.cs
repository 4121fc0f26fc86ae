using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace SetupWPF.Base.Bindable
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected BindableBase()
        {
        }

        // Starts DoBackgroundWork on the worker once construction is over: the start is posted to the
        // dispatcher of the constructing (UI) thread, so the derived constructor has set its fields.
        protected BindableBase(BackgroundWorker worker)
        {
            worker.DoWork += DoBackgroundWork;
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => worker.RunWorkerAsync()));
        }

        protected virtual void DoBackgroundWork(object sender, DoWorkEventArgs e)
        {
        }

        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
