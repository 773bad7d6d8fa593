// Stand-in for the Microsoft.CognitiveServices.Speech SDK (cloud speech recognition). No service
// is reachable, so every recognition is cancelled with an error (continuous recognition raises
// Canceled with CancellationReason.Error, then stops its session; a single recognition answers
// Canceled with no text).
using Microsoft.CognitiveServices.Speech.Audio;

namespace Microsoft.CognitiveServices.Speech
{
    public enum OutputFormat { Simple, Detailed }
    public enum ResultReason { NoMatch, Canceled, RecognizedSpeech }
    public enum CancellationReason { Error, EndOfStream }

    public class SpeechConfig
    {
        /// <summary>
        /// The subscription key and region are ignored here, whereas the SDK's config carries them
        /// to the service.
        /// </summary>
        public static SpeechConfig FromSubscription(string subscriptionKey, string region) => new SpeechConfig();
        public OutputFormat OutputFormat { get; set; }
        public string SpeechRecognitionLanguage { get; set; }
    }

    public class SpeechRecognitionResult
    {
        public ResultReason Reason { get; init; }
        public string Text { get; init; }
    }

    public class CancellationDetails
    {
        /// <summary>
        /// This stub's details have no members, whereas the SDK's CancellationDetails gives the
        /// cancellation reason and error details.
        /// </summary>
        public static CancellationDetails FromResult(SpeechRecognitionResult result) => new CancellationDetails();
    }

    public class SessionEventArgs : EventArgs { }

    public class SpeechRecognitionEventArgs : SessionEventArgs
    {
        public SpeechRecognitionResult Result { get; init; }
    }

    public class SpeechRecognitionCanceledEventArgs : SpeechRecognitionEventArgs
    {
        public CancellationReason Reason { get; init; }
        public string ErrorDetails { get; init; }
    }

    public class SpeechRecognizer : IDisposable
    {
        public SpeechRecognizer(SpeechConfig speechConfig, AudioConfig audioConfig) { }

        public event EventHandler<SpeechRecognitionEventArgs> Recognized;
        public event EventHandler<SpeechRecognitionCanceledEventArgs> Canceled;
        public event EventHandler<SessionEventArgs> SessionStopped;

        public Task StartContinuousRecognitionAsync()
        {
            Canceled?.Invoke(this, new SpeechRecognitionCanceledEventArgs { Reason = CancellationReason.Error, ErrorDetails = "no speech service reachable" });
            SessionStopped?.Invoke(this, new SessionEventArgs());
            return Task.CompletedTask;
        }

        public Task StopContinuousRecognitionAsync() => Task.CompletedTask;

        public Task<SpeechRecognitionResult> RecognizeOnceAsync() =>
            Task.FromResult(new SpeechRecognitionResult { Reason = ResultReason.Canceled, Text = string.Empty });

        public void Dispose() { }
    }
}

namespace Microsoft.CognitiveServices.Speech.Audio
{
    public class AudioConfig : IDisposable
    {
        /// <summary>
        /// The file name is ignored here, whereas the SDK reads its audio from that WAV file.
        /// </summary>
        public static AudioConfig FromWavFileInput(string fileName) => new AudioConfig();
        public void Dispose() { }
    }
}
