using System;

namespace OneLineConfig.Business
{
    /// <summary>
    /// Class used to verify the object before export.
    /// </summary>
    public class GenieValidator<T> where T : ABasicProperties
    {
        /// <summary>
        /// The result of checking against the fail condition.
        /// </summary>
        public GenieCondition Result
        {
            get;
            set;
        }

        /// <summary>
        /// The condition to check for failure.
        /// </summary>
        public Func<T, bool> FailCondition
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="failCondition"></param>
        /// <param name="result"></param>
        public GenieValidator(Func<T, bool> failCondition, GenieCondition result)
        {
            // FailCondition returning true means the object fails, and Result is the condition to
            // report.
            FailCondition = failCondition;
            Result = result; 
        }
    }
}
