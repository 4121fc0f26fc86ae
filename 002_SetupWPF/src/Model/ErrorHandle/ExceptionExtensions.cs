/*
 * Lets any exception start an ErrorBuilder chain, as in e.AsError().Fatal().
 */
using System;

namespace SetupWPF.Model.ErrorHandle
{
    public static class ExceptionExtensions
    {
        public static ErrorBuilder AsError(this Exception self)
        {
            return new ErrorBuilder(self);
        }
    }
}
