using System;

namespace AuthenticationWebService
{
    /// <summary>
    /// Grants the right to edit the users to one client at a time; the other clients are refused
    /// until the session is closed.
    /// </summary>
    internal class SingleEditorAccess
    {
        private readonly object _lock = new object();
        private Guid? _editor;

        public bool IsSessionOpened
        {
            get { lock( _lock ) { return _editor.HasValue; } }
        }

        public bool TryGetEditingRights( Guid clientId )
        {
            lock( _lock )
            {
                if( _editor.HasValue && _editor.Value != clientId )
                {
                    return false;
                }

                _editor = clientId;
                return true;
            }
        }

        public void ValidateClient( Guid clientId )
        {
            lock( _lock )
            {
                if( !_editor.HasValue || _editor.Value != clientId )
                {
                    throw new InvalidOperationException( "The client has no editing rights." );
                }
            }
        }

        public void CloseSession()
        {
            lock( _lock )
            {
                _editor = null;
            }
        }
    }
}
