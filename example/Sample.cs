/*
 * Holds a count behind get_Count and set_Count methods and combines click handlers into one
 * delegate through add_Click; Reset sets the count back to zero.
 */
namespace Demo
{
    public class Button
    {
        private int count;
        private EventHandler click;

        public int get_Count()
        {
            return this.count;
        }

        public void add_Click(EventHandler value)
        {
            this.click = (EventHandler) Delegate.Combine(this.click, value);
        }

        public void Reset()
        {
            this.count = 0;
        }

        public void set_Count(int value)
        {
            this.count = value;
        }
    }
}
