using System;
using System.Windows;

namespace PelvoZa.libSvUtilities.Logging
{
    /// <summary>
    /// Reports errors to the user. The Handle methods return true when there was an error to report.
    /// </summary>
    public static class Log
    {
        public static void HandleInternalError(string message)
        {
            MessageBox.Show("Internal error: " + message);
        }

        public static bool HandleException(Exception e)
        {
            if (null == e) { return false; }
            MessageBox.Show("Error: " + e.Message);
            return true;
        }

        public static bool HandleServerError(string where, string message)
        {
            if (string.IsNullOrEmpty(message)) { return false; }
            MessageBox.Show("Server error in " + where + ": " + message);
            return true;
        }
    }
}
