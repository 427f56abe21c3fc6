using System;
using Car_Engine;
using Data_Helper;
using Xunit;

public class DataHelperTests
{
    struct Named
    {
        public string Name;
        public int Value;
    }

    /// <summary>
    /// A long past 32 bits, an empty struct array and a struct with a string field, each through
    /// the helpers that write them.
    /// </summary>
    [Fact]
    public void PackedDataReadsBackAsWritten()
    {
        byte[] b = new byte[8];
        DataHalper.LongToByteArray(b, 0x123456789AL, 0);
        Assert.Equal(0x123456789AL, BitConverter.ToInt64(b, 0));

        Assert.Empty(DataHalper.ByteArrayToStructArray<WheelData>(DataHalper.StructArrayToByteArray(new WheelData[0])));

        // Each call gets memory that an earlier one freed.
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(16, DataHalper.StructToArray(new Named { Name = "Car", Value = i }).Length);
            Assert.Equal(16, StructManager.StructToArray(new Named { Name = "Car", Value = i }).Length);
        }
    }

    [Fact]
    public void DecryptGivesBackTheBytesEncrypted()
    {
        byte[] data = { 0, 1, 200, 255, 128, 7 };
        Assert.Equal(data, Crypt.Decrypt(Crypt.Encrypt(data, "key"), "key"));
    }
}
