/*
 * Plays a left- or right-channel test wave on the speaker currently selected in the
 * TestingCallView passed to the constructor. The first successful play creates a renderer matching
 * the device type, WASAPI for MMDevice and WinMM for WinMMDevice, and later plays reuse it, only
 * reassigning its device. While a sample plays the window is disabled, and the renderer's
 * PlaybackEnd event closes the stream and re-enables it. Closing the window stops any renderer
 * that was created.
 */
using Obrotro.Audio;
using Obrotro.Audio.WASAPI;
using Obrotro.Audio.WinMM;
using DiagnosticTool.Properties;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DiagnosticTool.UI.Page
{
    /// <summary>
    /// Interaction logic for OutputTestWindow.xaml
    /// </summary>
    public partial class OutputTestWindow : Window
    {
        /// <summary>
        /// Its concrete type is fixed by the device selected on the first play that got past the
        /// device check.
        /// </summary>
        private IAudioRender AudioRender;
        private IAudioDevice RenderDevice;
        private WaveFileStream WaveStream = null;
        private TestingCallView TestCallView;
        public OutputTestWindow(TestingCallView testCallView)
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            TestCallView = testCallView;
        }

        /// <summary>
        /// Stop is called only if a play ever created a renderer.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (AudioRender != null)
            {
                AudioRender.Stop();
            }
            base.OnClosed(e);
        }

        private void Button_Click_Left(object sender, RoutedEventArgs e)
        {
            PlayAudio(DiagnosticTool.Properties.Resources.leftchannel);
        }

        private void Button_Click_Right(object sender, RoutedEventArgs e)
        {
            PlayAudio(DiagnosticTool.Properties.Resources.rightchannel);
        }

        private void PlayAudio(Stream waveStream)
        {
            try
            {
                // Read on every click, so a device changed in the calling view is picked up on the
                // next play.
                RenderDevice = TestCallView.SelectedRenderDevice;

                if (RenderDevice == null)
                {
                    throw new Exception("Invalid audio speaker!");
                }
                if (AudioRender == null)
                {
                    if (RenderDevice is MMDevice)
                    {
                        AudioRender = new WasapiRender();
                    }
                    else if (RenderDevice is WinMMDevice)
                    {
                        AudioRender = new WinMMRender(true);
                    }
                    else
                    {
                        throw new Exception("Invalid audio device type!");
                    }
                    // Captured while handling the click on the UI thread, because PlaybackFinished
                    // sets IsEnabled, which WPF allows only on that thread.
                    AudioRender.SyncContext = SynchronizationContext.Current;
                    // Inside the null check, so the handler is attached once, not once per play.
                    AudioRender.PlaybackEnd += PlaybackFinished;
                }
                AudioRender.AudioDevice = RenderDevice;

                WaveStream = new WaveFileStream(waveStream);

                //Set audio format from wave file
                WaveFormat format = new WaveFormat();
                int waveDataSize = 0;
                // Fills format from the wave header; it must be assigned to the renderer before
                // Start.
                WaveStream.ReadWaveHeader(ref format, ref waveDataSize);
                AudioRender.WaveFormat = format;

                AudioRender.WaveReader = WaveStream.BaseStream;
                AudioRender.Start();
            }
            catch (Exception e)
            {
                // Any failure, including a missing or unsupported device, closes the sample stream
                // and is shown in a modal dialog instead of propagating.
                WaveStream?.Close();
                WaveStream = null;
                ShowErrorMessage(e.Message);
                return;
            }
            // Reached only if Start did not throw; blocks further clicks until PlaybackFinished
            // re-enables the window.
            IsEnabled = false;
        }

        private void PlaybackFinished(object sender, EventArgs e)
        {
            // Relies on PlayAudio having set WaveStream before Start.
            WaveStream.Close();
            WaveStream = null;
            IsEnabled = true;
        }

        private void ShowErrorMessage(string msg)
        {
            ErrorMessageWindow errorMessage = new ErrorMessageWindow(
                "Error", 
                msg
            );
            errorMessage.ShowDialog();
        }
    }
}
