/*
 * Connects the registered UwpSocketClient to a host and port taken from the command line, when one
 * is given. A missing address skips the connection without error. Failures are only logged, so
 * OnError is never raised, and Finish is always raised through SafeInvoke.
 */
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Base.UwpSocket;
using SetupWPF.Model.Steps;
using System;

namespace SetupWPF.Model.Install.Steps
{
    public class UwpSocketClientInitStep : IProcessStep
    {
        public event EventHandler Finish, OnError;
        public event Action<double> OnProgress;
        public event EventHandler Start;

        public void Execute()
        {
            Start.SafeInvoke(this);

            try
            {
                string socketAddress = App.Get<CommandLineArgs>().GetSocketAddress();
                if (socketAddress != null)
                {
                    string[] hostAndPort = socketAddress.Split(':');
                    UwpSocketClient uwpSocketClient = App.Get<UwpSocketClient>();
                    uwpSocketClient.Init(hostAndPort[0], int.Parse(hostAndPort[1]));
                    uwpSocketClient.Start();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("[UwpSocketClientInitStep - Execute] {0}", ex));
            }
            finally
            {
                Finish.SafeInvoke(this);
            }
        }
    }
}
