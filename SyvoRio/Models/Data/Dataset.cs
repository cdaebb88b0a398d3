using System;
using System.Collections.Generic;
using System.Windows.Threading;


using Telerik.Windows.Controls;
using System.Collections;

namespace SyvoRio.Models.Data
{
	/// <summary>
	/// Base contract for a paged, filterable set of rows with a current position, Bof/Eof
	/// navigation and a bound grid.
	/// </summary>
	public abstract class Dataset
	{
		// Abstract Events

		/// <summary>
		/// Raised when an Add, Update or Delete operation is completed.
		/// </summary>
		public abstract Action<string> AddUpdateDeleteComplete
		{
			get;
			set;
		}


		// Abstract Properties
		/// <summary>
		/// Gets the list of items represented by the Items property
		/// </summary>
		public abstract IEnumerable Items
		{
			get;
			set;
		}

        /// <summary>
        /// Gets the items matching the given filter
        /// </summary>
        public abstract IEnumerable GetFilteredItems(object filter);
		
		
		/// <summary>
		/// Gets the count of items in the collection
		/// </summary>
		public abstract int Count
		{
			get;
		}

		/// <summary>
		/// Gets or sets a zero-based index of the selected item in the collection
		/// </summary>
		public abstract int SelectedIndex
		{
			get;
			set;
		}

		public abstract string Filter
		{
			get;
			set;
		}


		public abstract string RangeFilter
		{
			get;
			set;
		}

		public abstract int PageSize
		{
			get;
			set;
		}

		public abstract int PageIndex
		{
			get;
			set;
		}



		/// <summary>
		/// Is Start of File
		/// </summary>
		public abstract bool Bof
		{
			get;
		}

		/// <summary>
		/// Is End of File
		/// </summary>
		public abstract bool Eof
		{
			get;
		}

        /// <summary>
        /// Current element
        /// </summary>
        public abstract object CurrentItem
        {
            get;
        }



		// Abstract Methods
		public abstract void Initialize(DataLoadedEvent dataevent);

		public abstract void Load();



		/// <summary>
		/// Prior and Next move the current position; Bof and Eof report when it is at either end.
		/// </summary>
		public abstract void Prior();

		public abstract void Next();



		public abstract void Add();

		public abstract void Update(object row);

		/// <summary>
		/// Returns whether the row was found in the set.
		/// </summary>
		public abstract bool FindRow(object row);

		public abstract void Delete();

        /// <summary>
        /// Associates the grid with the dataset
        /// </summary>
        public abstract void SetGrid(RadGridView grid);

		
	}
}
