/*
 * Pairs a title with a content value of any type; the constructor sets both, and nothing outside
 * the class can change them.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    /// <summary>
    /// base context object
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BaseContext<T>
    {
        public BaseContext(string title, T content)
        {
            Title = title;
            Content = content;
        }

        public string Title { get; private set; }

        public T Content { get; private set; }
    }
}
