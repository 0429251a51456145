/*
 * Holds one static writing-transaction slot, which is null until code assigns it.
 */
using pelriVio.Revit.Common.DataStorage.SharedParameters;

internal class TransactionHolder
{
    public static WritingTransactionToElement writingTransaction = null;
}
