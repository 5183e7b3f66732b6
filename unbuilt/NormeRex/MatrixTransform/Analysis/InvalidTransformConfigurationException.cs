/*
 * Exception carrying a message, an optional inner cause, and transform details set after
 * construction.
 */
using System;

namespace NormeRex.MatrixTransform.Analysis
{
    public class InvalidTransformConfigurationException : Exception
    {
        public InvalidTransformConfigurationException ( string message )
            :
            base ( message )
        {
        }

        public InvalidTransformConfigurationException ( string message, Exception innerException )
            :
            base ( message, innerException )
        {
        }
        
        /// <summary>
        /// The setter is internal, so only this assembly can assign the name and number; unset,
        /// they stay null and 0.
        /// </summary>
        public string TransformName { get; internal set; }

        public int TransformNumber { get; internal set; }

        public string HelpTopicId { get; set; }
    }
}
