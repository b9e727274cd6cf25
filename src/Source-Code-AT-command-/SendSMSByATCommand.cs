/*
 * Sends one text SMS through a modem on a serial port with AT commands and echoes the modem's
 * replies to the console. Main opens the port, waits, sends, waits again and closes. SMSCOMMS owns
 * the port and a reader thread that prints incoming bytes while the static _ReadPort flag is true.
 * SendSMS returns false unless Open ran first.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace SendSMSByATCommand
{
    class Program
    {
        static void Main(string[] args)
        {
            SMSCOMMS SMSModuleCMD = new SMSCOMMS("COM8"); //Port Name
            SMSModuleCMD.Open();
            System.Threading.Thread.Sleep(2000); // Wait 2's

            SMSModuleCMD.SendSMS("0912345678", "Test Telit LE910 SMS Function");

            // The reader keeps printing during this pause, so the modem's replies to the send
            // appear before Close stops it.
            System.Threading.Thread.Sleep(2000); // Wait 2's
            SMSModuleCMD.Close();
        }
    }

    public class SMSCOMMS
    {
        SerialPort SMSPort; //Modem connect port
        Thread ReadThread; //Port read thread

        /// <summary>
        /// Static, so it is shared by every instance: Open sets it, Close clears it, and ReadPort
        /// loops on it.
        /// </summary>
        public static bool _ReadPort = false;

        public SMSCOMMS(string COMMPORT)
        {
            SMSPort = new SerialPort();
            SMSPort.PortName = COMMPORT;
            SMSPort.BaudRate = 115200;

            SMSPort.Parity = Parity.None;
            SMSPort.DataBits = 8;
            SMSPort.StopBits = StopBits.One;
            SMSPort.Handshake = Handshake.None;

            SMSPort.DtrEnable = true; //Depend on hardware

            SMSPort.RtsEnable = true; //Depend on hardware
            SMSPort.NewLine = System.Environment.NewLine;
            // The thread is only created here; Open starts it.
            ReadThread = new Thread(ReadPort);
        }

        public bool SendSMS(string CellNumber, string SMSMessage)
        {
            string _tmpSMSMessage = null;
            // Longer messages are cut to the first 160 characters, so a 200-character message
            // loses its last 40.
            if (SMSMessage.Length <= 160)
            {
                _tmpSMSMessage = SMSMessage;
            }
            else
            {
                _tmpSMSMessage = SMSMessage.Substring(0, 160);
            }
            if (SMSPort.IsOpen)
            {
                SMSPort.Write("AT+CMGF=1\r"); //Text mode
                // Replies are never checked; fixed 200 ms pauses separate the commands.
                System.Threading.Thread.Sleep(200);
                Console.WriteLine("Sending: AT+CMGS=\"" + CellNumber + "\"\r");
                SMSPort.Write("AT+CMGS=\"" + CellNumber + "\"\r");
                System.Threading.Thread.Sleep(200);
                Console.WriteLine("Sending: " + _tmpSMSMessage);
                // Character 26 (Ctrl+Z) ends the message text. True only means the writes were
                // made, not that the modem sent the SMS.
                SMSPort.Write(_tmpSMSMessage + (char)26);
                return true;
            }
            return false;
        }
        void ReadPort()
        {
            while (_ReadPort)
            {
                if (SMSPort.BytesToRead != 0)
                {
                    Console.Write(SMSPort.ReadExisting());
                }
            }
            Console.WriteLine("Exit ReadPort");
        }
        public void Open()
        {
            if (!SMSPort.IsOpen) //if port is not open
            {
                Console.WriteLine("Open port and start read thread");
                SMSPort.Open();
                _ReadPort = true;
                ReadThread.Start();
            }
            else
            {
                Console.WriteLine("Port is open");
            }
        }
        public void Close()
        {
            if (SMSPort.IsOpen) //if port is open
            {
                // Clearing the flag lets the loop end, and joining first means the reader is done
                // before the port closes.
                _ReadPort = false;
                ReadThread.Join();
                SMSPort.Close();
            }
        }
    }
}
