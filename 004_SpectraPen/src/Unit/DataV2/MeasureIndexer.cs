/*
 * Numbers spectra 1, 2, 3 and so on in call order, while Dark and Reference spectra get -1 without
 * advancing the count.
 */
namespace SpectraPen.Unit.DataV2
{
    class MeasureIndexer
    {
        int indexer;

        public MeasureIndexer()
        {
            indexer = 0;
        }

        public int GetIndex(SpectrumData data)
        {
            if (data.TypeID == TypeID.Dark || data.TypeID == TypeID.Reference)
                return -1;

            ++indexer;
            return indexer;
        }
    }

}
