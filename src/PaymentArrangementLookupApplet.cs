using System;
using System.Data;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using static Welririx.Core.ServerApplication;
using Welririx.Core.User;
using Welririx.Resources;
using Welririx.Search;
using Welririx.Sql;

namespace Welririx.Billing
{
	/// <summary>
	/// Lists the payment arrangements of an account.
	/// </summary>
	public class PaymentArrangementLookupApplet : SearchApplet
	{
		/// <summary>
		/// The moniker registered in SetDefaultValues; the component is later fetched by the ID
		/// below, so the two constants must stay paired.
		/// </summary>
		private const string	m_Moniker_PaymentArrangementCollection	= "Welririx.Billing.PaymentArrangementCollection";
		private const string	m_CompID_PaymentArrangementCollection	= "PaymentArrangementCollection";  

		/// <summary>
		/// Result codes used by this applet.
		/// </summary>
		public struct ResultCodesApplet
		{
			/// <summary>
			/// Result codes reported by this applet; FAILEDOperation is the code attached when
			/// building the table throws.
			/// </summary>
			public const long NULLComponent		= 0L;
			public const long FAILEDOperation	= 2L;
		}

		//********************************************************************
		/// <summary>
		/// This method calls the database and retrieve default values.
		/// These values should at least define the minimum requirements
		/// of the applet.
		/// </summary>
		/// <returns><see cref="Result" /></returns>
		/// <Date>Feb 23, 2006</Date>
		//********************************************************************
		protected override Result SetDefaultValues()
		{
			// The collection is registered only when the base defaults succeed, so a failed base
			// leaves CompList without it and SetupDataTable is never reached with a missing
			// component.
			Result result = base.SetDefaultValues();

			if( result.IsSuccess == true )
			{
				this.CompList.Add( m_Moniker_PaymentArrangementCollection, m_CompID_PaymentArrangementCollection );
			}
			return result;
		}


		//**************************************************
		/// <summary>
		/// This method is called to create the initial core view.
		/// This method should do all the initial actions that need to be
		/// performed in order to set up the core view
		/// </summary>
		/// <param name="nAccountKey">Account key</param>
		/// <returns>True, if the method successfully creates the core view,
		/// otherwise, it returns false to indicate unsuccessful execution</returns>
		/// <TaskUnit>Payment Arrangement</TaskUnit>
		/// <Date>Feb 23, 2006</Date>
		//**************************************************
		public override Result InitView( object nAccountKey )
		{
			Result						result						= Result.Success;
			// Throws InvalidCastException unless the caller passes a boxed int; no other account
			// key type is accepted.
			int							nKey						= (int)nAccountKey;

			// Keys of 1 or less open no view and still return Success, so the caller sees no error
			// for them.
			if(nKey>1)
			{
				DataTable					TempTable				= new DataTable();

				// A failure to build the table is returned, and the view is not opened.
				result				+=		this.SetupDataTable( nKey, TempTable );
				if(result.IsSuccess)
				{
					result			+=		base.InitView(	true,
															true,
															this.PagePath + "/PaymentArrangementLookupByAccount.ascx",
															TempTable );
				}
			}

			return result;
		}


		#region Private Methods

		/// <summary>
		/// Fills TempTable with one row per arrangement of the account; any exception is caught and
		/// returned as a FAILEDOperation error instead of being thrown.
		/// </summary>
		private Result SetupDataTable( int nAccountKey, DataTable TempTable )
		{
			Result							result					= Result.Success;

			try
			{

				//================================================================
				// Set up the columns for the results
				//================================================================
				TempTable.Columns.Add( "gcPaymtArrgmtKey", typeof( int ) );
				// Column names must match the gc grid column IDs of the lookup control, and the
				// caption indexes below rely on this exact order.
				TempTable.Columns.Add( "gcStatus", typeof( string ) );
				TempTable.Columns.Add( "gcStatusDate", typeof( string ) );
				TempTable.Columns.Add( "gcDaysBehind", typeof( int ) );
				TempTable.Columns.Add( "gcArrangedBy", typeof( string ) );
				TempTable.Columns.Add( "gcTotalArranged", typeof( double ) );
				TempTable.Columns.Add( "gcBalance", typeof( double ) );
				TempTable.Columns.Add( "gcClosedDate", typeof( string ) );
				TempTable.Columns.Add( "gcSendNotice", typeof( string ) );

				//================================================================
				// Set up the column captions
				//================================================================
				TempTable.Columns[0].Caption		=   "PaymentArrangement.PaymentArrangementKey"; 
				// Captions are localisation keys, not display text.
				TempTable.Columns[1].Caption		=	"PaymentArrangement.ArrangementStatus"; 
				TempTable.Columns[2].Caption		=	"PaymentArrangement.StatusDateTime";
				TempTable.Columns[3].Caption		=	"DaysBehind";
				TempTable.Columns[4].Caption		=	"PaymentArrangement.ArrangedBy";
				TempTable.Columns[5].Caption		=	"PaymentArrangement.ArrangedTotalAmount";
				TempTable.Columns[6].Caption		=	"PaymentArrangement.ArrangementBalance";
				TempTable.Columns[7].Caption		=	"PaymentArrangement.EndDateTime";
				TempTable.Columns[8].Caption		=	"PaymentArrangement.isFlaggedForSendNotice";

				// Relies on SetDefaultValues having registered this ID; the cast assumes the
				// registered moniker implements IPaymentArrangementCollection.
				IPaymentArrangementCollection	PaymentArrangementCollection = (IPaymentArrangementCollection) this.CompList.GetByID( m_CompID_PaymentArrangementCollection );
				PaymentArrangementCollection.Account	= nAccountKey;
				result				+=		PaymentArrangementCollection.Load();

				// A successful load with no rows leaves the table with columns only, which the
				// grid shows as an empty list.
				if(result.IsSuccess && !result.IsNoDataFound)
				{
					int				DaysBehind				= NullDefault.IntDefault;
					foreach( IPaymentArrangement Arrangement in PaymentArrangementCollection )
					{
						// Reset per arrangement so a value from the previous row is never reused
						// when GetDaysBehind leaves the argument untouched.
						DaysBehind				= NullDefault.IntDefault;
						Arrangement.GetDaysBehind( ref DaysBehind );

						// Values must follow the column order above. A closing date equal to the
						// null default shows as an empty string, and the send notice flag shows as
						// "Y" or "N".
						TempTable.Rows.Add( new object[]{ Arrangement.PaymentArrangementKey,
															Arrangement.ArrangementStatus,
															Arrangement.StatusDateTime.ToShortDateString(),
															DaysBehind,
															Arrangement.ArrangedBy.EmployeeID,
															Converter.CastToDouble( Arrangement.ArrangedTotalAmount ),
															Converter.CastToDouble( Arrangement.ArrangementBalance ),
															Arrangement.EndDateTime != NullDefault.DateTimeDefault ? Arrangement.EndDateTime.ToShortDateString() : "",
															Arrangement.isFlaggedForSendNotice ? "Y" : "N"} );


					}
				}
			}
			catch(System.Exception e)
			{
				// The exception message and method name are kept in the result so the failure can
				// be traced without a rethrow.
				result				+=		new Result( this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
													e.Message + " in SetupDataTable()", e );

			}
			return result;
		}
		#endregion 

	}
}
