/*
 * Exception type for calculation failures, created with or without a message.
 */
using System;

namespace App.Expressions
{
    internal class CalculationException : Exception
    {
        public CalculationException() { }

        public CalculationException(string message) : base(message) { }
    }
}
