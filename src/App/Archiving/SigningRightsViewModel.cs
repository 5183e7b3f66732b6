/*
 * Edits one comma-separated list of reason Ids on an authorisation group, either the protocol list
 * or the results list depending on isProtocol. Each signature reason becomes a ReasonViewModel
 * ticked when its Id is in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex.Security.Data.Models;

namespace App.Archiving
{
    internal class SigningRightsViewModel : ViewModelBase, IOperationGroup
    {
        private readonly AuthorisationGroup _authorisationGroup;
        private readonly bool _isProtocol;
        private readonly ElectronicSignatureDefinitions _definitions;
        private readonly string _name;

        private readonly List<ReasonViewModel> _operations;

        public SigningRightsViewModel(AuthorisationGroup authorisationGroup, bool isProtocol,
            ElectronicSignatureDefinitions definitions)
        {
            _authorisationGroup = authorisationGroup ?? throw new ArgumentNullException(nameof(authorisationGroup));
            _isProtocol = isProtocol;
            _definitions = definitions ?? throw new ArgumentNullException(nameof(definitions));
            // Gives "Protocol:" or "Results:", matching the list this instance edits.
            _name = $"{(_isProtocol ? "Protocol" : "Results")}:";
            _operations =
                new List<ReasonViewModel>(_definitions.Reason.Select(c => new ReasonViewModel(c)));
            // Must run after _operations is built, because it sets a Value on each reason.
            Reset();
        }

        public string Name => _name;

        public IEnumerable<IOperation> Operations => _operations;

        public void Execute()
        {
            // Example: with reasons A, B and C, where A and C are ticked, this gives "A,C". With
            // none ticked it gives an empty string, not null.
            var operations = string.Join(",", Operations.Where(c => c.Value).Select(c => c.Id));
            if (_isProtocol)
                _authorisationGroup.SigningRightsProtocol = operations;
            else
                _authorisationGroup.SigningRightsResults = operations;
        }

        public void Reset()
        {
            var operations = _isProtocol
                ? _authorisationGroup.SigningRightsProtocol
                : _authorisationGroup.SigningRightsResults;
            SetModelValues(operations);
        }

        private void SetModelValues(string operations)
        {
            // Null or empty input unticks every reason. Split does no trimming, so "A, B" ticks A
            // but not B, because that entry is " B".
            var buffer = string.IsNullOrEmpty(operations) ? new string[0] : operations.Split(',');
            foreach (var item in Operations)
                item.Value = buffer.Contains(item.Id);
        }
    }
}
