using System;
using Android.Views;
using PelvaNo.Adapter;

namespace PelvaNo.Adapter
{
    //Classe para registrar qual elemento do recyclerview foi acionado
    public class adpOrderPreviewClickEventArgs : EventArgs
    {
        public View View { get; set; }
        /// <summary>
        /// Position is the adapter position at tap time and may be -1 while the list is updating.
        /// </summary>
        public int Position { get; set; }
    }
}
