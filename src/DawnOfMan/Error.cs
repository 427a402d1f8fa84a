using System;

namespace DawnOfMan {

    /// <summary>
    /// A fault of the game's setup that stops start-up; ErrorManager shows it.
    /// </summary>
    public class Error : Exception {

        public Error(string message) : base(message) {
        }
    }
}
