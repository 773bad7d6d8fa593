/*
 * Measures and edits audio files, transcribes speech, and plays clips through one shared player.
 * GetAudioLevel turns a file into a series of per-packet decibel levels. GetAudioLevelEdges turns
 * that series into debounced silence and sound transitions stamped as AudioLevel values.
 * JoinAudioFiles joins files into one 16-bit mono WAV with a leading cut and a length cap.
 * PlayAudio and StopAudioPlayer share the static player and the last-clip fields and do their work
 * on the WPF dispatcher, while the two speech methods share one lazily created SpeechConfig whose
 * language is set again on each call.
 */
using Microsoft.CognitiveServices.Speech.Audio;
using Microsoft.CognitiveServices.Speech;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using LibVLCSharp.Shared;
using System.Windows;
using Atom.Core;

namespace Atom.Media
{
    public class AudioHelper
    {
        /// <summary>
        /// Returns one level per packet of 1/freq seconds, or null if the file cannot be opened or
        /// read, or if freq is zero, since the division then throws inside the try.
        /// </summary>
        public static sbyte[] GetAudioLevel(string fileName, int freq)
        {
            try
            {
                using var reader = new AudioFileReader(fileName);
                var sampleRate = reader.WaveFormat.SampleRate;
                var channelCount = reader.WaveFormat.Channels;
                var result = new List<sbyte>();

                // Samples are interleaved, so one packet covers all channels over the same stretch
                // of time, and the channels are averaged together. Example: 44100 Hz stereo at
                // freq 10 gives 4410 * 2 = 8820 floats, which is 100 ms.
                var samplePerPacket = sampleRate / freq * channelCount;
                var buffer = new float[samplePerPacket];

                int read;

                // The last packet may be shorter than the buffer, so only the first read samples
                // are summed and averaged.
                while ((read = reader.Read(buffer.AsSpan(0, samplePerPacket))) > 0)
                {
                    double sumSquares = 0;
                    for (int i = 0; i < read; i++)
                    {
                        sumSquares += (buffer[i] * buffer[i]);
                    }
                    double rms = Math.Sqrt(sumSquares / read);
                    // Levels are relative to full scale: an RMS of 1.0 gives 0 dB and an RMS of
                    // 0.1 gives -20 dB. Silence gives an RMS of 0, and Log10 then returns negative
                    // infinity; that value, and anything below -128, is stored as -128. The cast
                    // truncates toward zero, so -20.7 is stored as -20.
                    double db = 20 * Math.Log10(rms);
                    if (double.IsNegativeInfinity(db) || db < -128)
                        result.Add(sbyte.MinValue);
                    else
                        result.Add((sbyte)db);
                }

                return result.ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Walks the levels in steps of 1/inputFreq seconds and emits an edge only when a state
        /// change has lasted long enough. It emits 1 when sound (a level above silenceThreshold)
        /// starts and 0 when silence (a level below it) starts. A level exactly at the threshold
        /// keeps the current state. Each edge is stamped startTime plus the offset where the change
        /// began, and empty input gives an empty list.
        /// </summary>
        public static List<AudioLevel> GetAudioLevelEdges(sbyte[] rawAudioLevels, int inputFreq, DateTime startTime, int silenceThreshold, double minAudioDuration, double minSilenceDuration)
        {
            var result = new List<AudioLevel>();
            if (rawAudioLevels.Length > 0)
            {
                // The walk starts in silence with a pending segment at time 0. A leading silence
                // that lasts minSilenceDuration therefore yields a 0 edge at startTime, while
                // leading sound turns it into a pending sound segment at time 0.
                bool isSilence = true;
                double time = 0.0;
                double timeSegment = 0.0;
                double timeStep = 1.0 / inputFreq;
                int index = 0;
                do
                {
                    var level = rawAudioLevels[index];

                    // Each state change restarts the pending segment at the current time. A change
                    // that reverts before its minimum duration just overwrites timeSegment, so
                    // short bursts and short gaps are dropped.
                    if (isSilence && level > silenceThreshold)
                    {
                        isSilence = false;
                        timeSegment = time;
                    }
                    else if (!isSilence && level < silenceThreshold)
                    {
                        isSilence = true;
                        timeSegment = time;
                    }
                    
                    time += timeStep;
                    index++;
                    // timeSegment is -1 once the current segment has been emitted, so nothing is
                    // checked until the next state change. Example: with inputFreq 10 and
                    // minAudioDuration 0.3, sound starting at index 5 is emitted, stamped 0.5 s,
                    // after about three steps of sound.
                    if (timeSegment >= 0)
                    {
                        // On the last level, a pending segment is emitted whatever its length.
                        bool bEnd = (index >= rawAudioLevels.Length);
                        if ((isSilence && time >= timeSegment + minSilenceDuration)
                            || (!isSilence && time >= timeSegment + minAudioDuration)
                            || bEnd)
                        {
                            int lev = isSilence ? 0 : 1;
                            // A segment whose level equals the last emitted one is skipped, for
                            // example silence returning after a dropped short burst, so emitted
                            // edges always alternate.
                            if (result.Count == 0
                                || Math.Abs(result[result.Count - 1].Level - lev) > 0.1)
                                result.Add(new AudioLevel() { TimeStamp = startTime.AddSeconds(timeSegment), Level = lev });
                            timeSegment = -1;
                        }
                    }
                } while (index < rawAudioLevels.Length);
            }
            return result;
        }

        /// <summary>
        /// Joins sourceFiles in order into outputFile as 16-bit mono PCM at sampleRate. It skips
        /// cutFromStart only at the start of the first file and stops once about length of audio
        /// has been written. Returns false if any step throws and true otherwise, including for an
        /// empty list, where no output file is created.
        /// </summary>
        public static bool JoinAudioFiles(List<string> sourceFiles, string outputFile, TimeSpan cutFromStart, TimeSpan length, int sampleRate)
        {
            WaveFileWriter writer = null;
            try
            {
                TimeSpan totalWritten = TimeSpan.Zero;
                foreach (string file in sourceFiles)
                {
                    using var reader = new AudioFileReader(file);
                    // Every file goes through the same chain of resampling, mono mixing with both
                    // weights 0.5, and 16-bit conversion. This keeps every buffer in the writer's
                    // format, which is taken from the first file.
                    var resampler = new NAudio.Wave.SampleProviders.WdlResamplingSampleProvider(reader, sampleRate);
                    var monoProvider = resampler.ToMono(0.5f, 0.5f);
                    var pcmProvider = monoProvider.ToWaveProvider16();
                    byte[] buffer = new byte[pcmProvider.WaveFormat.BlockAlign * 1024];
                    // Example: 16000 Hz mono 16-bit is 32000 bytes per second, or 32 bytes per ms,
                    // and the buffer of 1024 two-byte blocks holds 64 ms.
                    int nBytesPerMS = pcmProvider.WaveFormat.AverageBytesPerSecond / 1000;
                    if (writer == null)
                    {
                        writer = new WaveFileWriter(outputFile, pcmProvider.WaveFormat);
                        // Example: a 1500 ms cut at 32 bytes per ms skips 48000 bytes. The count
                        // is rounded down to a whole block so later reads stay aligned to samples.
                        var nBytesToSkip = (int)cutFromStart.TotalMilliseconds * nBytesPerMS;
                        nBytesToSkip = nBytesToSkip - (nBytesToSkip % pcmProvider.WaveFormat.BlockAlign);
                        if (nBytesToSkip > 0)
                        {
                            var bufferToSkip = new byte[nBytesToSkip];
                            pcmProvider.Read(bufferToSkip.AsSpan(0, nBytesToSkip));
                        }
                    }
                    int read;
                    while ((read = pcmProvider.Read(buffer)) > 0)
                    {
                        writer.Write(buffer, 0, read);
                        // Time is counted in whole milliseconds from the bytes read, so the output
                        // can run past length by up to one buffer before the method returns.
                        totalWritten = totalWritten.Add(TimeSpan.FromMilliseconds(read / nBytesPerMS));

                        if (totalWritten >= length)
                            return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Disposing the writer finishes the WAV file on success, on the early return and
                // on failure alike.
                writer?.Dispose();
            }


            return true;
        }


        /// <summary>
        /// Blocks the caller until continuous recognition of the whole file has finished, then
        /// returns the text, which can include no-match and error lines.
        /// </summary>
        public static string GetTextFromSpeech(string fileName, string language)
        {
            return ContinuousRecognitionWithFileAsync(fileName, language).Result;
        }

        /// <summary>
        /// Plays uri on the shared player from time for length, both in milliseconds. Calling it
        /// again with the same clip while that clip is still playing only stops playback, so the
        /// call acts as a toggle. Exceptions are swallowed.
        /// </summary>
        public static void PlayAudio(string uri, double time, double length)
        {
            try
            {
                // The nested StopAudioPlayer call runs inline, because Invoke from the
                // dispatcher's own thread does not queue.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (AudioHelper._player == null)
                        AudioHelper._player = VideoTools.GetVlcMediaPlayer();

                    // The clip counts as the same only if uri matches and both time and length
                    // match within 0.001.
                    var bIsSameMedia = (AudioHelper._playerCurrentUri == uri
                                            && Math.Abs(AudioHelper._playerCurrentTime - time) < 0.001
                                            && Math.Abs(AudioHelper._playerCurrentLength - length) < 0.001);

                    if (AudioHelper._player.IsPlaying)
                    {
                        StopAudioPlayer();
                        if (bIsSameMedia)
                            return;
                        else
                        {
                            // For a different clip, the dispatcher thread waits until the player
                            // stops reporting playback before it swaps the media.
                            System.Threading.Thread.Sleep(200);
                            while (_player.IsPlaying)
                                System.Threading.Thread.Sleep(100);
                        }
                    }

                    // These fields are set before Play so that a later call can detect the same
                    // clip and StopAudioPlayer can clear them.
                    AudioHelper._playerCurrentUri = uri;
                    AudioHelper._playerCurrentTime = time;
                    AudioHelper._playerCurrentLength = length;
                    AudioHelper._player.Media?.Dispose();
                    AudioHelper._player.Media = VideoTools.GetVlcMedia(uri, FromType.FromLocation);
                    AudioHelper._player.Play();

                    // On a pool thread, polls up to 30 times at 100 ms for playback to start, then
                    // seeks to time plus the time already spent polling; a negative time plays
                    // from the start. If StopAudioPlayer clears the uri in the meantime, the wait
                    // ends early.
                    Task.Run(() =>
                    {
                        for (int i = 0; i < 30; i++)
                        {
                            System.Threading.Thread.Sleep(100);
                            if (AudioHelper._player.IsPlaying)
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                 {
                                     if (time >= 0.0)
                                         AudioHelper._player.Time = (long)(time + i * 100);
                                 });
                                break;
                            }
                            else
                            {
                                if (AudioHelper._playerCurrentUri.IsNullOrEmpty())
                                    break;
                            }
                        }

                        // Lets the clip run for length plus 500 ms, checked every 100 ms, then
                        // stops it if it is still playing. A clip that ends sooner ends the loop
                        // at once.
                        for (double i = length + 500.0; AudioHelper._player.IsPlaying && i > 0; i -= 100)
                            System.Threading.Thread.Sleep(100);

                        if (AudioHelper._player.IsPlaying)
                            StopAudioPlayer();
                    });
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Releases the current media and resets the clip fields. This makes PlayAudio's waiting
        /// task give up and makes the next PlayAudio treat any clip as new. Does nothing if no
        /// player has been created, and swallows exceptions.
        /// </summary>
        public static void StopAudioPlayer()
        {
            try
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (AudioHelper._player == null)
                        return;
                    AudioHelper._player.Media?.Dispose();
                    AudioHelper._player.Media = null;
                    AudioHelper._playerCurrentUri = null;
                    AudioHelper._playerCurrentTime = 0.0;
                    AudioHelper._playerCurrentLength = 0.0;
                });
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Transcribes a WAV file with the Speech SDK's continuous recognition. It writes one line
        /// per recognized phrase, "...???" for a phrase with no match, and an "ERROR:" line when
        /// recognition is canceled by an error. The Canceled or SessionStopped handler signals
        /// completion through the TaskCompletionSource. Exceptions come back as "ERROR: " plus the
        /// message instead of being thrown.
        /// </summary>
        private static async Task<string> ContinuousRecognitionWithFileAsync(string fileName, string language)
        {
            try
            {
                // The config is created on first use and shared with GetTextFromSpeechAsync, and
                // the language is set on it again for each call.
                if (_speechConfig == null)
                {
                    _speechConfig = SpeechConfig.FromSubscription("YOUR_SPEECH_SUBSCRIPTION_KEY", "francecentral");
                    _speechConfig.OutputFormat = OutputFormat.Detailed;
                }
                _speechConfig.SpeechRecognitionLanguage = language;

                var stopRecognition = new TaskCompletionSource<int>();
                var strResul = new StringBuilder();

                using (var audioInput = AudioConfig.FromWavFileInput(fileName))
                {
                    using (var recognizer = new SpeechRecognizer(_speechConfig, audioInput))
                    {
                        // strResul is read only after recognition has been stopped.
                        recognizer.Recognized += (s, e) =>
                        {
                            if (e.Result.Reason == ResultReason.RecognizedSpeech)
                            {
                                if (!string.IsNullOrEmpty(e.Result.Text))
                                    strResul.AppendLine(e.Result.Text);
                            }
                            else if (e.Result.Reason == ResultReason.NoMatch)
                                strResul.AppendLine("...???");
                        };

                        recognizer.Canceled += (s, e) =>
                        {
                            if (e.Reason == CancellationReason.Error)
                            {
                                strResul.AppendLine($"ERROR: {e.ErrorDetails}");
                            }

                            stopRecognition.TrySetResult(0);
                        };

                        recognizer.SessionStopped += (s, e) =>
                        {
                            stopRecognition.TrySetResult(0);
                        };

                        // Starts continuous recognition. Uses StopContinuousRecognitionAsync() to stop recognition.
                        await recognizer.StartContinuousRecognitionAsync().ConfigureAwait(false);

                        // Waits for completion. Use Task.WaitAny to keep the task rooted.
                        Task.WaitAny(new[] { stopRecognition.Task });

                        // Stops recognition.
                        await recognizer.StopContinuousRecognitionAsync().ConfigureAwait(false);
                    }
                }
                var strReturn = strResul.ToString();
                // Every line was added with AppendLine, so cutting at the last newline drops only
                // the trailing one: "a\r\nb\r\n" becomes "a\r\nb". An empty result stays empty.
                var nPos = strReturn.LastIndexOf(Environment.NewLine);
                if (nPos >= 0)
                    strReturn = strReturn.Substring(0, nPos);
                return strReturn;
            }
            catch (Exception ex)
            {
                Console.WriteLine("ContinuousRecognitionWithFileAsync: " + ex.Message);
                return "ERROR: " + ex.Message;
            }
        }

        /// <summary>
        /// Recognizes only the first utterance in the file, blocking on the SDK call, and returns
        /// its text, or null if anything throws.
        /// </summary>
        private static string GetTextFromSpeechAsync(string fileName, string language)
        {
            try
            {
                if (_speechConfig == null)
                {
                    _speechConfig = SpeechConfig.FromSubscription("YOUR_SPEECH_SUBSCRIPTION_KEY", "francecentral");
                    _speechConfig.OutputFormat = OutputFormat.Detailed;
                }
                _speechConfig.SpeechRecognitionLanguage = language;

                var audioInput = AudioConfig.FromWavFileInput(fileName);
                using (var recognizer = new SpeechRecognizer(_speechConfig, audioInput))
                {
                    var result = recognizer.RecognizeOnceAsync().Result;
                    if (result.Reason == ResultReason.Canceled)
                    {
                        var cancellation = CancellationDetails.FromResult(result);
                    }
                    return result.Text;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetTextFromSpeechAsync: " + ex.Message);
                return null;
            }
        }


        private static SpeechConfig _speechConfig;
        /// <summary>
        /// One player serves the whole process and is created by PlayAudio on the dispatcher. The
        /// three fields below describe the clip it was last started with and are cleared by
        /// StopAudioPlayer.
        /// </summary>
        private static MediaPlayer _player;
        private static string _playerCurrentUri;
        private static double _playerCurrentTime;
        private static double _playerCurrentLength;
    }
}
