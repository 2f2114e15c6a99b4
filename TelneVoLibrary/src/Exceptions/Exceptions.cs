using System;
using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;
using TelneVo.Library.Exceptions;

namespace TelneVo;

/// <summary>
/// Builds the exceptions the program throws. It sits in namespace TelneVo, beside the namespace
/// TelneVo.Library.Exceptions that holds the exception types, so that `Exceptions.New` resolves
/// from every TelneVo.* namespace.
/// </summary>
public static class Exceptions
{
    /// <summary>
    /// A new T; with a format, its message is the format filled with args.
    /// </summary>
    public static T New<T>(string format = null, params object[] args) where T : Exception
    {
        if (format == null)
            return (T)Activator.CreateInstance(typeof(T));

        return (T)Activator.CreateInstance(typeof(T), MyString.Format(format, args));
    }

    /// <summary>
    /// A new exception telling that no command module is connected.
    /// </summary>
    public static CMODNotConnectedException CMODNotConnException => new CMODNotConnectedException();

    /// <summary>
    /// A new exception telling that the command module could not be opened.
    /// </summary>
    public static CMODNotAvailableException CMODNotAvailException => new CMODNotAvailableException();

    /// <summary>
    /// A new exception for a path not written yet.
    /// </summary>
    public static NotImplementedException TBD => new NotImplementedException("To be done.");

    /// <summary>
    /// A new exception for a path that cannot be reached.
    /// </summary>
    public static InvalidOperationException Unreachable => new InvalidOperationException("Unreachable code was reached.");

    /// <summary>
    /// Several exceptions thrown as one, in the order they were collected; its message lists
    /// theirs, one per line.
    /// </summary>
    public class FIFOedException : Exception
    {
        public FIFOedException(IEnumerable<Exception> exceptions)
            : base(string.Join(Environment.NewLine, exceptions.Select(_exception => _exception.Message)))
        {
            Exceptions = exceptions.ToArray();
        }

        public Exception[] Exceptions { get; private set; }
    }
}
