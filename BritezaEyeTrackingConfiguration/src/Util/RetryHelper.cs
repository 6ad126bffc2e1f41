/*
 * Runs a boolean operation up to a set number of times until it returns true. A thrown exception
 * counts as a failure, each failure is logged with its attempt number, and a delay can be inserted
 * between attempts.
 */
using System;
using System.Threading;
using Briteza.Common.Logging;

namespace Briteza.EyeTracking.Configuration.Util
{
    public static class RetryHelper
    {
        public static bool Execute(ILog log, int maxAttempts, int retryDelayMs, string operationName, Func<bool> func)
        {
            var result = false;
            var attempts = 0;

            // Negative delays other than -1 become 0. Because only positive delays sleep, -1 also
            // means no wait.
            if (retryDelayMs < 0 && retryDelayMs != -1)
            {
                retryDelayMs = 0;
            }

            // With maxAttempts 3, failures give attempts 1, 2 and 3 with a sleep before 2 and 3.
            // If maxAttempts is zero or negative, func is never called and false is returned.
            while (result == false && ++attempts <= maxAttempts)
            {
                if (attempts > 1 && retryDelayMs > 0)
                {
                    Thread.Sleep(retryDelayMs);
                }

                Exception exception = null;

                try
                {
                    result = func.Invoke();
                }
                catch (Exception e)
                {
                    exception = e;
                }

                if (result == false)
                {
                    // Exception is null when func returned false instead of throwing.
                    log.Error($"Operation failed: [{operationName}] (attempt {attempts} of {maxAttempts})!", exception);
                }
            }

            return result;
        }
    }
}
