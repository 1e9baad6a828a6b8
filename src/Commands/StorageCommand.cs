/*
 * Holds the view model it was created for and reacts only to `StorageCommands` values. Parameters
 * of any other type are ignored without error.
 */
using DD.classes;
using DD.ViewModels;

namespace DD.Commands
{
    public class StorageCommand: BaseCommand
    {
        private readonly BaseViewModel viewModel;


        public StorageCommand(BaseViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public override void Execute(object parameter)
        {
            if (parameter is StorageCommands) 
            {
                var command = (StorageCommands) parameter;
                switch (command) 
                {
                }
            }
        }
    }
}
