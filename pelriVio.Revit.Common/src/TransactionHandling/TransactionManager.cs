using Autodesk.Revit.DB;
using pelriVio.Revit.Common.DataStorage.SharedParameters;

namespace pelriVio.Revit.Common.TransactionHandling;

public interface ITransaction : IDisposable
{
    void Commit();
    void RollBack();
}

public interface ITransactionGroup : IDisposable
{
    void Assimilate();
}

/// <summary>
/// Revit's transactions behind the product's transaction interfaces; disposing one that was
/// neither committed nor assimilated rolls it back. While a transaction is open in the document
/// (a command batch's), a new transaction is a sub-transaction of it and a new group does nothing,
/// as Revit allows no other.
/// </summary>
public static class TransactionManager
{
    private sealed class RevitTransaction : ITransaction
    {
        private readonly Transaction transaction_;
        private readonly SubTransaction subTransaction_;

        public RevitTransaction(Document document, string name)
        {
            if (document.IsModifiable)
            {
                subTransaction_ = new SubTransaction(document);
                subTransaction_.Start();
                return;
            }

            transaction_ = new Transaction(document, name);
            transaction_.Start();
        }

        private bool IsStarted => (transaction_?.GetStatus() ?? subTransaction_.GetStatus()) == TransactionStatus.Started;

        public void Commit()
        {
            if (IsStarted)
                _ = transaction_?.Commit() ?? subTransaction_.Commit();
        }

        public void RollBack()
        {
            if (IsStarted)
                _ = transaction_?.RollBack() ?? subTransaction_.RollBack();
        }

        public void Dispose()
        {
            transaction_?.Dispose();
            subTransaction_?.Dispose();
        }
    }

    private sealed class RevitTransactionGroup : ITransactionGroup
    {
        private readonly TransactionGroup group_;

        public RevitTransactionGroup(Document document, string name)
        {
            group_ = new TransactionGroup(document, name);
            group_.Start();
        }

        public void Assimilate() => group_.Assimilate();

        public void Dispose() => group_.Dispose();
    }

    private sealed class GlobalWritingTransaction : IDisposable
    {
        private readonly Document document_;

        public GlobalWritingTransaction(Document document)
        {
            document_ = document;
            WritingTransactionToElement.BeginGlobal(document);
        }

        public void Dispose() => WritingTransactionToElement.EndGlobal(document_);
    }

    private sealed class NoGlobalWritingTransaction : IDisposable
    {
        public void Dispose()
        {
        }
    }

    private sealed class JoinedTransactionGroup : ITransactionGroup
    {
        public void Assimilate()
        {
        }

        public void Dispose()
        {
        }
    }

    public static ITransaction StartTransaction(this Document document, string name) => new RevitTransaction(document, name);

    public static ITransactionGroup StartTransactionGroup(this Document document, string name)
        => document.IsModifiable ? new JoinedTransactionGroup() : new RevitTransactionGroup(document, name);

    /// <summary>
    /// While in use, all parameter writes to the document's elements go through one writer.
    /// </summary>
    public static IDisposable UseGlobalWritingTransaction(this Document document, bool use)
        => use ? new GlobalWritingTransaction(document) : new NoGlobalWritingTransaction();
}
