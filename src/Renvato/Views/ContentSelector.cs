/*
 * Picks LockTemplate only when the remote service is exactly a FingerprintedLicense or
 * ActivationLicense and has a non-empty Email; subclasses fail the GetType comparison. Every other
 * case, including a null service, returns UnlockTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Renvato.Info;

namespace Renvato.Views
{
    /// <summary>
    ///     Used for selecting the correct content depending on
    ///     activation state. 
    /// </summary>
    public class ContentSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            try
            {
                if (RemoteCalls.GetRemoteService() != null)
                {
                    if (RemoteCalls.GetRemoteService().GetType() == typeof(FingerprintedLicense) || RemoteCalls.GetRemoteService().GetType() == typeof(ActivationLicense))
                    {
                        if (!string.IsNullOrEmpty(RemoteCalls.GetRemoteService().Email))
                        {
                            return LockTemplate;
                        }
                    }
                }
            }
            catch (System.NullReferenceException)
            {
                // A NullReferenceException raised while probing the service or its Email falls
                // back to the same template as the no-match path.
                return UnlockTemplate;
            }

            return UnlockTemplate;
        }

        public DataTemplate UnlockTemplate { get; set; }

        public DataTemplate LockTemplate { get; set; }
    }
}
