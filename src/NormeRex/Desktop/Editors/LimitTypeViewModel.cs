/*
 * Pairs a LimitType with display text for one limit choice in the editor. Description can be
 * changed but raises no change notification. Without an Equals override, instances compare by
 * reference.
 */
using System;

namespace NormeRex.Desktop.Editors
{
    public class LimitTypeViewModel
    {
        #region Fields (2) 

        private readonly LimitType type;
        private string description;

        #endregion Fields 

        #region Constructors (1) 

        public LimitTypeViewModel(LimitType type)
        {
            this.type = type;
        }

        #endregion Constructors 

        #region Properties (2) 

        public LimitType Type
        {
            get
            {
                return type;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                description = value;
            }
        }

        #endregion Properties 
    }
}
