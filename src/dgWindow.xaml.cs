using System.Windows;
using System.Windows.Controls;

namespace MireVo
{
    public partial class dgWindow : Window
    {
        public dgWindow()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The grid shows whatever Command.sharedParamsList holds when the window loads.
            dgSharedParameters.ItemsSource = Command.sharedParamsList;
        }
    }
    
}
