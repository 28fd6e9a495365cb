using System;

namespace Sollavo.TalvelixComAddin.DataModel
{
	public delegate void RssReaderErrorEventHandler(object sender, RssReaderErrorEventArgs e);
}
namespace Sollavo.TalvelixComAddin {
	public delegate void AddinEventHandler(object sender, EventArgs e);
	/// <summary>
	/// No explicit values are assigned, so each member's number is its position; inserting or
	/// reordering members changes the numbers of those after it wherever the numeric value is
	/// stored or compared.
	/// </summary>
	public enum ApiDataType {
		Ban,
		Disclosure,
		Exchange,
		RankedInstrument,
		Transaction,
		Instrument,
		Market,
		Currency,
		Account,
		RankedCounterpart,
		Counterpart,
		Issues,
		ClientTransaction,
		Margin,
		News,
		Generic,
		RelatedCorps
	}
	/// <summary>
	/// OverwriteBlock is a separate outcome from Fail, so callers can tell a blocked overwrite
	/// apart from a failed write.
	/// </summary>
	public enum CellWriteResult {
		OK,
		OverwriteBlock,
		Fail
	}
	public enum ParamPart {
		Identifier,
		InstrumentId,
		InstrumentIdType,
		InstrumentType,
		Rank,
		RankType,
		Market,
		Authority,
		Entity,
		StartDate,
		Modifier,
		Filter,
		Source,
		Account,
		Counterpart
	}
}
namespace Sollavo.TalvelixComAddin.Controls {
	// this enum specifies what type of financial instrument is currently being monitored by the instrument monitor
	public enum InstrumentType {
		/// <summary>
		/// Any is first, so it is the default value of an unset InstrumentType.
		/// </summary>
		Any,
		Equity,
		Bond
	}
}
namespace Sollavo.TalvelixComAddin.Forms {
	public enum MarginFormMode { Instrument, Rank }
	// this enum is used to differentiate the data displayed in the NewsDataForm, as it can be opened using ISIN or market RIC & delisting date
	public enum NewsDataFormMode {
		Instrument,
		Market
	}
}
