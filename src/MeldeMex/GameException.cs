/*
 * Exception subclass that carries only a message, passed to the base constructor.
 */
using System;

namespace MeldeMex
{
    public class GameException : Exception
    {
        public GameException(string description) : base(description) { }
    }
}
