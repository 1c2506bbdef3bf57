/*
 * Types the logic layer's tests browse and analyse: a method that throws a parameter (any
 * ArgumentException) and, through a call, an InvalidOperationException; properties, an indexer, an
 * event, an operator and a static constructor; a struct, an enum and an abstract class.
 */
using System;

namespace ZalriLio.Samples.Logic
{
    public class Account
    {
        private int balance;

        static Account()
        {
        }

        public event EventHandler Changed;

        public int Balance
        {
            get { return balance; }
        }

        public int this[int month]
        {
            get { return month * balance; }
        }

        public static Account operator +(Account account, int amount)
        {
            account.balance += amount;
            return account;
        }

        public static Account Open()
        {
            return new Account();
        }

        public void Withdraw(int amount, ArgumentException refusal)
        {
            if (amount < 0)
            {
                throw refusal;
            }
            Debit(amount);
        }

        private void Debit(int amount)
        {
            if (amount > balance)
            {
                throw new InvalidOperationException("overdrawn");
            }
            balance -= amount;
        }
    }

    public struct Money
    {
        public int Cents;
    }

    public enum Currency
    {
        Euro
    }

    public abstract class Ledger
    {
        public abstract void Post();
    }
}
