using System;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using LiveCharts;



namespace Brew_Logic
{
    public enum Direction
    {
        Direct = 0,
        Reverse = 1
    }

    public enum ControllerMode
    {
        Manual = 0,
        Auto = 1
    }

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        DispatcherTimer startBrew = new DispatcherTimer();
        SerialPort myport = new SerialPort();
        bool stopTemp; // this vairable is here to stop/start like a boolean toggle
        int SampleTime = 1000; // 1 sec
        public MainWindow()
        {
            InitializeComponent();
            this.SetOutputLimits(0, 255);
            this.SetTunings(100, 1, 1, 1);
            this.SetMode((int)ControllerMode.Manual);
            this.SetSampleTime(1000);

            Setpoint = Convert.ToDouble(setPointTxt.Text);

            startBrew.Interval = TimeSpan.FromSeconds(1);

            cartesianChart1.AxisY.Add(new LiveCharts.Wpf.Axis
            {
                MinValue = 0,
                MaxValue = 100
            });
            
            SeriesCollection = new SeriesCollection        //here we add two line series to the graph
            {
                new LiveCharts.Wpf.LineSeries
                {
                    Values = new ChartValues<double>()
                },
                new LiveCharts.Wpf.LineSeries
                {
                    Values = new ChartValues<double>()
                }
            };

            // SeriesCollection has no change notification, so it must be assigned before the
            // DataContext is set.
            this.DataContext = this; //this is needed 
            myport.BaudRate = 9600; //setting the baud rate, the speed at which information is transmitted, in bits/s
            myport.PortName = "COM4"; //port on the computer, on windows use device manager -> ports and then look for the arduino identification
            myport.ReadTimeout = 500; // in ms, how long a tick waits for the temperature before it gives up
            // If opening fails, the user is told and nothing is written to the port.
            try { myport.Open(); }//trys to open the port
            catch (Exception ex) { MessageBox.Show(ex.Message, "Brew Logic"); }// if exception is throw tell the user
        }//end constructor


        //variables declaration

        //variable declaration for the PID module

        public ulong lastTime;
        public double Input, Output, Setpoint; //camel type here becuase that is what we are using in the literature
        public double outputSum, lastInput;
        public double kp, ki, kd; // PID tunings
        private double outMin, outMax;

        
        public bool inAuto = false;

        public int controllerDirection = (int)Direction.Direct;


        private bool pOnE = true;
        private bool pOnM = false;
        public double pOnEKp, pOnMKp; // the proportional constant split into its part on error and its part on measurement
        public SeriesCollection SeriesCollection { get; private set; } //this holds our points as data


        public void Compute()
        {
            if (!inAuto) return;//if in manual mode we do not do anything, 
            // Milliseconds since year 1 fit easily in a ulong.
            ulong now = Convert.ToUInt64(DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond); // get the current time in milliseconds
            // A clock step backwards or a repeat call in the same millisecond gives 0, so no
            // computation happens.
            ulong timeChange = now > lastTime ? now - lastTime : 0;

            if (Convert.ToInt64(timeChange) >= SampleTime)//If the compuation has been performed within the sample time break out otherwise we go into this loop and compute the new output based off the change in temprature brought into the system by the heaters or fans
            {
                double error = Setpoint - Input;
                double dInput = (Input - lastInput);

                outputSum += (ki * error);

                // Proportional on measurement is folded into the integral sum so it is clamped
                // together with it.
                if (pOnM) outputSum -= pOnMKp * dInput;

                // The sum is clamped before P and D are added, so the integral cannot wind up past
                // the output limits.
                if (outputSum > outMax) { outputSum = outMax; }
                else if (outputSum < outMin) { outputSum = outMin; }

                if (pOnE) Output = pOnEKp * error;
                else Output = 0;

                // The derivative acts on the measurement, not the error, so a set point change
                // causes no derivative kick.
                Output += (outputSum - (kd * dInput));
                if (Output > outMax) { Output = outMax; }
                else if (Output < outMin) { Output = outMin; }

                lastInput = Input;
                lastTime = now;
            }
        }


        /// <summary>
        /// Setting the PID tunings
        /// 
        /// Sets the PID tuning constants, scaling ki and kd by the sample time, and splits kp
        /// into its part on error and its part on measurement according to pOn (0 to 1).
        /// </summary>
        /// <param name="Kp"></param>
        /// <param name="Ki"></param>
        /// <param name="Kd"></param>
        /// <param name="pOn"></param>
        public void SetTunings(double Kp, double Ki, double Kd, double pOn)
        {
            if (Kp < 0 || Ki < 0 || Kd < 0 || pOn < 0 || pOn > 1) return; // sanity check the paramiters going into the function

            pOnE = (pOn > 0);
            pOnM = (pOn < 1);
            // With SampleTime 1000 this is 1.0, so ki = Ki and kd = Kd.
            double sampleTimeInSec = (Convert.ToDouble(SampleTime) / 1000); // double division convert the number to a double and then divided it
            kp = Kp;
            ki = Ki * sampleTimeInSec;
            kd = Kd / sampleTimeInSec;

            // Direction is read only here, so SetControllerDirection takes effect at the next
            // SetTunings call.
            if (controllerDirection == (int)Direction.Reverse)
            {
                kp = (0 - kp);
                ki = (0 - ki); // this is to correct for the PID going the wrong way round
                kd = (0 - kd);
            }

            // With the constructor's (100, 1, 1, 1): pOnEKp = 100 and pOnMKp = 0, so proportional
            // acts purely on error.
            pOnEKp = pOn * kp; //we multiply by the constants here because we use them this way in the compute function
            pOnMKp = (1 - pOn) * kp;
        }//end of Set tunnings

        /// <summary>
        /// Sets the loop frequency. How often do we sample the temprature?
        /// </summary>
        /// <param name="NewSampleTime"></param>
        public void SetSampleTime(int NewSampleTime)
        {
            if (NewSampleTime > 0) // is the new requiested sample time valid?
            {
                // For example, going from 1000 to 500 ms gives a ratio of 0.5: ki is halved and kd
                // doubled, keeping the per-second gains.
                double newRatio = Convert.ToDouble(NewSampleTime) / Convert.ToDouble(SampleTime); // ratio of the new to the old sample time
                ki *= newRatio;
                kd /= newRatio;
                SampleTime = NewSampleTime;
            }
        }//end Sample Time


        /// <summary>
        /// Restricts the output and the integral sum to the given limits
        /// </summary>
        /// <param name="Min"></param>
        /// <param name="Max"></param>
        public void SetOutputLimits(double Min, double Max)
        {
            // Min equal to Max is accepted. Min greater than Max leaves the limits unchanged.
            if (Min > Max) return;
            outMin = Min;
            outMax = Max;

            if (Output > outMax) { Output = outMax; }
            else if (Output < outMin) { Output = outMin; }

            if (outputSum > outMax) { outputSum = outMax; }
            else if (outputSum < outMin) { outputSum = outMin; }
        }//end of SetOutputLimits

        /// <summary>
        /// Set Mode
        /// 
        /// Allows the controller to Switch between Auto and Manual
        /// </summary>
        /// <param name="Mode"></param>
        public void SetMode(int Mode)
        {
            bool newAuto = (Mode == (int)ControllerMode.Auto);
            // The sum is only reset on a manual to auto change, so clicking Auto again keeps it.
            if (newAuto && !inAuto)
            { //we just went from manual to auto
                InitializeMode();
                ledSlider.IsEnabled = false; // when fan is in autmode the user is not able to change the intensity
            }
            inAuto = newAuto;
        }// end of Set Mode

        /// <summary>
        /// Initialize Mode
        /// 
        /// Does all the preperation we need to make when swithcing between modes
        /// </summary>
        public void InitializeMode()
        {
            lastInput = Input; //prevents spikes in the derivative term
            // Seeding the sum from the current Output lets auto mode start where the output
            // already is.
            outputSum = Output;//prevents spikes in the output

            if (outputSum > outMax) outputSum = outMax;
            else if (outputSum < outMin) outputSum = outMin;
        }


        /// <summary>
        /// Sets whether the controller works in the direct or the reverse direction
        /// </summary>
        /// <param name="Direction"></param>
        public void SetControllerDirection(int Direction)
        {
            controllerDirection = Direction;
        }

        //functionality trigger commands

        private void ckbManualClick(object sender, RoutedEventArgs e)
        {
            ledSlider.IsEnabled = true;
            SetMode((int)ControllerMode.Manual);

        }//end ckbManualCLick

        private void ckbAutoClick(object sender, RoutedEventArgs e)
        {
            ledSlider.IsEnabled = false;
            SetMode((int)ControllerMode.Auto);

        }//end ckbAutomatic CLick


        private void ledSliderChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            double ledSliderVal = slider.Value;
            Output = ledSliderVal; // in manual mode the slider sets the output, which each tick sends on and Auto starts from

            // The slider range 0 to 255 matches the output limits set in the constructor.
            string sendTo = String.Format(CultureInfo.InvariantCulture, "<{0},{1}>", 4, ledSliderVal); // a decimal comma would split the frame
            if (myport.IsOpen) myport.Write(sendTo);
        }//end ledSliderChanged
        private void btnPumpClick(object sender, RoutedEventArgs e)
        {
            if (myport.IsOpen) myport.Write("<1>");
            return;

        }//end btnPumpClick

        private void btnFanClick(object sender, RoutedEventArgs e)
        {
            if (myport.IsOpen) myport.Write("<2>");
            return;

        }//end btnFanClick


        /// <summary>
        /// Starts or stops the timer that reads the current temprature. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void getTempClick(object sender, RoutedEventArgs e)
        {
            if (!stopTemp)
            {
                // The handler is added on each start and removed on each stop, so it is never
                // attached twice.
                startBrew.Tick += new EventHandler(dispatcherTimer_Tick);
                stopTemp = true;
                startBrew.Start();
                
            }
            else
            {
                stopTemp = false;
                startBrew.Stop();
                startBrew.Interval = new TimeSpan(0, 0, 1);
                // A new delegate for the same target and method compares equal, so this removes
                // the handler added on start.
                startBrew.Tick -= new EventHandler(dispatcherTimer_Tick);
            }
        }//end getTempClick



        /// <summary>
        /// dispatcherTimer_Tick
        /// 
        /// This is the reactor's main pulse.
        /// 1) it asks the arduino for the temprature, reads the line it sends back, shows it and removes the \r
        /// 2) then it converts it to a double, computes the new PID output and sends it back to the arduino
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dispatcherTimer_Tick(object sender, EventArgs e)

        {
            if (!myport.IsOpen) return; // no board to ask when the port could not be opened
            myport.Write("<3>");

            // ReadLine waits for "\n" up to the port's ReadTimeout, set in the constructor, and it
            // runs on the UI thread.
            string currentTempString;
            try { currentTempString = myport.ReadLine(); }
            catch (TimeoutException) { myport.DiscardInBuffer(); return; } // no answer in time: drop any part of a line and ask again at the next tick
            currentTemp.Text = currentTempString;
            // ReadLine splits on "\n" only, so the "\r" of a "\r\n" ending stays in the string
            // until here.
            currentTempString = currentTempString.Replace("\r", "");
            // The set point is reread every tick, so edits apply at the next tick. While the text
            // is not a number, such as an empty box in the middle of an edit, the last set point stays.
            if (double.TryParse(setPointTxt.Text, out double newSetpoint)) Setpoint = newSetpoint;
            Input = Convert.ToDouble(currentTempString, CultureInfo.InvariantCulture); // the board writes a decimal point, whatever the culture of this machine
            
            Compute();

            // Setting the slider raises ledSliderChanged, which also sends a "<4,value>" message
            // when the value changes.
            ledSlider.Value = Output;
            string sendTo = String.Format(CultureInfo.InvariantCulture, "<{0},{1}>", 4, Output);
            myport.Write(sendTo);

            double sliderVal = ledSlider.Value;
            double valuePercent = ((sliderVal / 255) * 100); // does mathmatics to get teh percent value

            SeriesCollection[0].Values.Add(Input);
            SeriesCollection[1].Values.Add(valuePercent);
        }

    }// end public win class
}// end namespace
