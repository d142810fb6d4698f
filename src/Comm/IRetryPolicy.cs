/*
 * Defines the delegates for retry decisions: a RetryPolicy returns the function that decides each
 * retry.
 */
using System;

namespace Zaltevan.Evolution.EvolutionLibrary.Comm
{
    public delegate bool ShouldRetry(int retryCount, Exception exception, out TimeSpan delay);
    public delegate ShouldRetry RetryPolicy();
}
