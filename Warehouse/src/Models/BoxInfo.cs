/*
 * Holds the state of one bindable tile: a name, image, icon, command, count and two flags, each
 * raising PropertyChanged only when its value actually changes. The count comes from a
 * caller-supplied function. UpdateNumber reads that count, then, if a server callback is set,
 * awaits it and reads the count again. The Updating flag makes calls that arrive during that wait
 * return at once. ShowNumber is worked out from the count unless a value has been set explicitly.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Warehouse.Models
{
	public class BoxInfo : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		string _name;

		public string Name
		{
			get => _name;
			set
			{
				if (string.Equals(_name, value))
					return;
				_name = value;
				RaisePropertyChanged(nameof(Name));
			}
		}

		string _image;

		public string Image
		{
			get => _image;
			set
			{
				if (string.Equals(_image, value))
					return;
				_image = value;
				RaisePropertyChanged(nameof(Image));
			}
		}

		string _icon;

		public string Icon
		{
			get => _icon;
			set
			{
				if (string.Equals(_icon, value))
					return;
				_icon = value;
				RaisePropertyChanged(nameof(Icon));
			}
		}

		int _number;

		public int Number
		{
			get => _number;
			set
			{
				if (_number == value)
					return;
				_number = value;
				// ShowNumber is raised as well, because its default value depends on Number.
				RaisePropertyChanged(nameof(ShowNumber));
				RaisePropertyChanged(nameof(Number));
			}
		}

		ICommand _command;

		public ICommand Command
		{
			get => _command;
			set
			{
				if (object.Equals(_command, value))
					return;
				_command = value;
				RaisePropertyChanged(nameof(Command));
			}
		}

		Func<int> _updateNumberFn;

		public Func<int> UpdateNumberFn
		{
			get => _updateNumberFn;
			set
			{
				if (object.Equals(UpdateNumberFn, value))
					return;
				_updateNumberFn = value;
				RaisePropertyChanged(nameof(ShowNumber));
				RaisePropertyChanged(nameof(UpdateNumberFn));
			}
		}

		bool _documents;

		public bool Documents
		{
			get => _documents;
			set
			{
				if (_documents == value)
					return;
				_documents = value;
				RaisePropertyChanged(nameof(Documents));
			}
		}

		Func<bool, Task> _updateFromServerFn;

		public Func<bool, Task> UpdateFromServerFn
		{
			get => _updateFromServerFn;
			set
			{
				if (object.Equals(UpdateFromServerFn, value))
					return;
				_updateFromServerFn = value;
				RaisePropertyChanged(nameof(UpdateFromServerFn));
			}
		}

		bool _updating;

		public bool Updating
		{
			get => _updating;
			set
			{
				if (_updating == value)
					return;
				_updating = value;
				RaisePropertyChanged(nameof(Updating));
			}
		}

		public async Task UpdateNumber(bool force)
		{
			try
			{
				// A call made while a server refresh is still awaited does nothing.
				if (Updating)
					return;

				// Shows the local count before the server call; with no count function the count
				// is 0.
				Number = UpdateNumberFn?.Invoke() ?? 0;

				// update data from server
				if (UpdateFromServerFn != null)
				{
					// set updating flag so other actions cannot update concurently
					Updating = true;

					await UpdateFromServerFn(force);

					Number = UpdateNumberFn?.Invoke() ?? 0;

					Updating = false;
				}

			}
			catch
			{
				// Clearing the flag lets later calls refresh again; Number keeps the value read
				// before the failure.
				Updating = false;
			}
		}

		bool? _showNumber;

		public bool ShowNumber
		{
			// With no explicit value, the number shows when a count function exists or Number is
			// positive, e.g. no function and Number 3 gives true.
			get => _showNumber ?? (UpdateNumberFn != null || Number > 0);
			set
			{
				// Setting a value equal to the derived one leaves the value derived rather than
				// fixed.
				if (ShowNumber == value)
					return;

				_showNumber = value;
				RaisePropertyChanged(nameof(ShowNumber));
			}
		}
	}
}
