using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace Xamarin.Forms
{
    /// <summary>
    /// A Command whose CanExecute depends on properties of its owner, named as p => new { p.IsBusy };
    /// CanExecuteChanged is raised whenever one of them changes.
    /// </summary>
    public class MyDelegateCommand<T> : Command where T : INotifyPropertyChanged
    {
        public MyDelegateCommand(T owner, Action onExecute, Func<bool> canExecute, Expression<Func<T, object>> dependsOn)
            : base(onExecute, canExecute)
        {
            var propertyNames = ((NewExpression)dependsOn.Body).Members.Select(m => m.Name).ToList();
            owner.PropertyChanged += (sender, e) =>
            {
                if (propertyNames.Contains(e.PropertyName))
                    ChangeCanExecute();
            };
        }
    }
}
