/*
 * CanHandle lets a caller test an exception before passing it to Handle.
 */
using System;

namespace SqlFunctions
{
    internal interface IExceptionHandler
    {
        bool CanHandle(Exception error);

        void Handle(Exception error);
    }
}
