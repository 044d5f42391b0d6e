/*
 * Completion argument types for five asynchronous calls. Each one only passes the error, the
 * cancelled flag and the caller's state to AsyncCompletedEventArgs and adds no members, so a
 * handler learns only whether the call failed or was cancelled. Handlers tell the calls apart by
 * type alone, since all five classes carry the same data.
 */
using System;
using System.ComponentModel;

namespace vIDGeneretorApp.SmartClientAuth
{
    public class AuthenticateCredentialsCompletedEventArgs : AsyncCompletedEventArgs
    {
        public AuthenticateCredentialsCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetChallengeCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetChallengeCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class CreateActivationCodeCompletedEventArgs : AsyncCompletedEventArgs
    {
        public CreateActivationCodeCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetAvailableAuthMethodsCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetAvailableAuthMethodsCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class GetDefaultApplicationPathCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetDefaultApplicationPathCompletedEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }
}
