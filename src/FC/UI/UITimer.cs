using UnityEngine;

namespace FC.UI
{
    /// <summary>Called when a timer reaches zero.</summary>
    public delegate void OnTimerEnd_();

    /// <summary>
    /// A label that counts a number of seconds down on the frames, showing the time left, and
    /// fires timeEndEvent when it reaches zero.
    /// </summary>
    public class UITimer : UILabel
    {
        public enum TimerFormat
        {
            Full,
            Clock,
            MMSS,
            Hour_Min_Sec_Palce3,
            hh_mm_ss,
            Auto1
        }

        public OnTimerEnd_ timeEndEvent;

        private float left_;
        private bool running_;
        private TimerFormat format_ = TimerFormat.Clock;

        /// <summary>Seconds left, while counting.</summary>
        public float timeLeft
        {
            get { return left_; }
        }

        /// <summary>Starts counting seconds down from now.</summary>
        public void SetTimer(float seconds, TimerFormat format = TimerFormat.Clock)
        {
            format_ = format;
            left_ = Mathf.Max(0f, seconds);
            running_ = true;
            text = Format(left_, format_);
        }

        /// <summary>Shows a number of seconds without counting.</summary>
        public void SetTimerText(int seconds)
        {
            running_ = false;
            left_ = Mathf.Max(0, seconds);
            text = Format(left_, format_);
        }

        public void StopTimer()
        {
            running_ = false;
        }

        /// <summary>Shows the value as text and stops counting.</summary>
        public override void SetData(object data)
        {
            running_ = false;
            base.SetData(data);
        }

        private void Update()
        {
            if (!running_)
            {
                return;
            }
            left_ -= Time.deltaTime;
            if (left_ <= 0f)
            {
                left_ = 0f;
                running_ = false;
                text = Format(0f, format_);
                if (timeEndEvent != null)
                {
                    timeEndEvent();
                }
                return;
            }
            text = Format(left_, format_);
        }

        /// <summary>The text of a number of seconds in the format.</summary>
        public static string Format(float seconds, TimerFormat format)
        {
            int total = Mathf.CeilToInt(Mathf.Max(0f, seconds));
            int days = total / 86400;
            int hours = total / 3600;
            int minutes = (total / 60) % 60;
            int secs = total % 60;
            switch (format)
            {
                case TimerFormat.Full:
                    if (days > 0)
                    {
                        return string.Format("{0}d {1:00}:{2:00}:{3:00}", days, hours % 24, minutes, secs);
                    }
                    return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, secs);
                case TimerFormat.MMSS:
                    return string.Format("{0:00}:{1:00}", total / 60, secs);
                case TimerFormat.Auto1:
                    if (days > 0)
                    {
                        return string.Format("{0}d", days);
                    }
                    if (hours > 0)
                    {
                        return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, secs);
                    }
                    return string.Format("{0:00}:{1:00}", minutes, secs);
                default:
                    return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, secs);
            }
        }
    }
}
