/*
 * Carries the FocusRealm that a change moved to, set once in the constructor and read-only
 * afterwards, for event handlers.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using Microsoft.Maui.Controls;

namespace MyExams.Services
{
    /// <summary>
    /// Event arguments for focus realm changes
    /// </summary>
    public class FocusRealmChangedEventArgs : EventArgs
    {
        public FocusRealm NewRealm { get; }
        public FocusRealmChangedEventArgs(FocusRealm newRealm)
        {
            NewRealm = newRealm;
        }
    }
}
