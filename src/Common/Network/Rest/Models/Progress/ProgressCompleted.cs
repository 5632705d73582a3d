/*
 * Carries a completion value that the constructor halves, so passing 1.0 gives Completed of 0.5.
 */
using System;

namespace welbeTra.Core.Common.Network.Rest.Models.Progress
{
    public class ProgressCompleted
    {
        public ProgressCompleted(double completed)
        {
            Completed = completed / 2;
        }

        public double Completed { get; private set; }
    }
}
