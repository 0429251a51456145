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
/// neither committed nor assimilated rolls it back.
/// </summary>
public static class TransactionManager
{
    private sealed class RevitTransaction : ITransaction
    {
        private readonly Transaction transaction_;

        public RevitTransaction(Document document, string name)
        {
            transaction_ = new Transaction(document, name);
            transaction_.Start();
        }

        public void Commit()
        {
            if (transaction_.GetStatus() == TransactionStatus.Started)
                transaction_.Commit();
        }

        public void RollBack()
        {
            if (transaction_.GetStatus() == TransactionStatus.Started)
                transaction_.RollBack();
        }

        public void Dispose() => transaction_.Dispose();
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

    public static ITransaction StartTransaction(this Document document, string name) => new RevitTransaction(document, name);

    public static ITransactionGroup StartTransactionGroup(this Document document, string name) => new RevitTransactionGroup(document, name);

    /// <summary>
    /// While in use, all parameter writes to the document's elements go through one writer.
    /// </summary>
    public static IDisposable UseGlobalWritingTransaction(this Document document, bool use)
        => use ? new GlobalWritingTransaction(document) : new NoGlobalWritingTransaction();
}
