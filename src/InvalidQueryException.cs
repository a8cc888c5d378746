/*
 * Query error whose message string.Format builds from the format and arguments.
 */
using System;

public class InvalidQueryException : Exception {

    public InvalidQueryException(string format, params object[] parameters) : base(string.Format(format, parameters)) {
    }

}
