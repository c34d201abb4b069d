/*
 * Calls a handler of the caller when a named property of an INotifyPropertyChanged source
 * changes. The property is named by a lambda (n => n.SelectedAxis), so the name stays checked
 * by the compiler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Valrolor.DriveManager.ViewModel
{
    public class PropertyObserver<T> where T : INotifyPropertyChanged
    {
        private readonly T source;
        private readonly Dictionary<string, Action<T>> handlers = new Dictionary<string, Action<T>>();

        public PropertyObserver(T source)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            this.source = source;
            this.source.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Registers handler for the property the expression reads; a later registration for the
        /// same property replaces the earlier one.
        /// </summary>
        public PropertyObserver<T> RegisterHandler(Expression<Func<T, object>> expression, Action<T> handler)
        {
            if (handler == null)
                throw new ArgumentNullException("handler");
            handlers[GetPropertyName(expression)] = handler;
            return this;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Action<T> handler;
            // An empty or null name means every property of the source changed.
            if (String.IsNullOrEmpty(e.PropertyName))
            {
                foreach (Action<T> h in new List<Action<T>>(handlers.Values))
                    h(source);
            }
            else if (handlers.TryGetValue(e.PropertyName, out handler))
            {
                handler(source);
            }
        }

        private static string GetPropertyName(Expression<Func<T, object>> expression)
        {
            if (expression == null)
                throw new ArgumentNullException("expression");
            Expression body = expression.Body;
            // A property of value type is boxed to object: the member sits under a Convert node.
            if (body is UnaryExpression)
                body = ((UnaryExpression)body).Operand;
            MemberExpression member = body as MemberExpression;
            if (member == null)
                throw new ArgumentException("The expression must read a property of the source", "expression");
            return member.Member.Name;
        }
    }
}
