using System;
using System.Collections.Generic;
using System.Linq;


namespace NormeRex.Common
{
	public class DataErrorInfoBinder
	{
		#region Rules Members
        private readonly IList<KeyValuePair<Func<bool>, Func<string>>> rules;
		
		#region Properties
        public IEnumerable<KeyValuePair<Func<bool>, Func<string>>> Rules
		{
			get
			{
				return rules;
			}
		}
		#endregion
		#endregion
		
		#region Error Members
		private string _Error;
		
		#region Properties
        public string Error
		{
			get
			{
				return _Error;
			}
			private set
			{
				_Error = value;
			}
		}
		#endregion
		#endregion
		
		#region HasError Members
		private bool isValid = false;

        /// <summary>
        /// Gets a value indicating whether the object has an error
        /// </summary>
        public bool HasError
		{
			get { return isValid; }
			private set { isValid = value; }
		}
		#endregion
		
		private bool isDirty;

        /// <summary>
        /// Gets a value indicating whether the validation rules need to be applied
        /// </summary>
		private bool IsDirty
		{
			get { return isDirty; }
			set { isDirty = value; }
		}


		/// <summary>
        /// Creates the binder for the given validation rules and marks it as dirty
        /// </summary>
		public DataErrorInfoBinder(IList<KeyValuePair<Func<bool>, Func<string>>> rules)
		{
			this.rules = rules;
			IsDirty = true;
		}


		/// <summary>
        /// Marks validation for the specific item as dirty. 
        /// This method should be called on all properties set methods on your business object. 
        /// </summary>
		public void SetIsDirty(bool value)
		{
			this.IsDirty = value;
		}


		/// <summary>
        /// Updates validation status by applying registred rules
        /// Since updates to HasErrors and Error properties is inside the method call it is abstracted 
        /// from clients to ensure that only one way of validation exits (abstraction Core to UI)
        /// </summary>
		public void Update()
		{
			// Results from the last run stay in place until the binder is marked dirty again.
			if (!IsDirty)
				return;

			// The flag is cleared before any rule runs, so a rule that throws is not retried until
			// SetIsDirty(true) is called again.
			IsDirty = false;
			// Error and HasError are reset on every run, so leftover results never carry over from
			// an earlier check.
			Error = String.Empty;
			HasError = false;

            foreach (var rule in rules)
            {
                try
                {
                    // A rule passes when its key returns true. The message delegate is only called
                    // for the first rule that fails.
                    if (!rule.Key())
                    {
                        Error = rule.Value();
                        HasError = true;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // The loop keeps going after a throwing rule, so a later failed rule replaces
                    // this message, and a later throwing rule replaces it too.
                    Error = ex.Message;
                    HasError = true;                    
                }
            }           
		}
	}	
}
