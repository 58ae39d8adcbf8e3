/*
 * Publishes a push payload to RabbitMQ. PushMsg turns the exchange and queue enum values into
 * names and opens a new connection and channel. It then declares a durable direct exchange and a
 * durable queue whose messages expire after one day, and binds them with the queue name as routing
 * key. Finally it publishes the payload as JSON, gzip-compressed by WriteGzip, as a persistent
 * message. The only shared state is the static connection factory.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;
using RabbitMQ.Client;

namespace Luck.Common.RabbitMQ
{
    public class PushDataTools
    {
        /// <summary>
        /// One factory serves every call; it only holds the connection settings, and each PushMsg
        /// call creates its own connection from it.
        /// </summary>
        static readonly ConnectionFactory rabbitMqFactory = new ConnectionFactory()
        {
            HostName = "mq.example",
            UserName = "YOUR_USERNAME",
            Password = "YOUR_PASSWORD",
            Port = 4321,
            VirtualHost = "/v8push"
        };

        /// <summary>
        /// 推送交换、队列和消息
        /// </summary>
        /// <param name="inputDto"></param>
        public static void PushMsg(PushDataInputDto inputDto)
        {
            #region 声明
            // Enum ToString gives the member name, for example androidpush, which becomes the
            // exchange name.
            string exchangeName = inputDto.Exchange.ToString();
            string queueName = inputDto.Queue.ToString();
            // The connection and channel are disposed when each call ends, so every message pays
            // for a full connect and declare.
            using (var connection = rabbitMqFactory.CreateConnection())
            {
                using (var channel = connection.CreateModel())
                {
                    //声明一个定时推送队列，设置一天有效时间
                    Dictionary<string, object> queueArgs = new Dictionary<string, object>
                    {

                        {"x-message-ttl", 86400000 }
                    };




                    //声明交换，该方法具有幂等性，只有当exchange不存在的时候才会创建此exchange
                    channel.ExchangeDeclare(exchange: exchangeName, type: "direct", durable: true, autoDelete: false, arguments: null);

                    //声明队列，该方法具有幂等性，只有当queue不存在的时候才会创建此queue
                    //arguments:队列参数，包括优先级、TTL（generic time-to-live）、单消费者，Dead Letter Exchange，x-max-length
                    channel.QueueDeclare(queue: queueName, durable: true, exclusive: false, autoDelete: false, arguments: queueArgs);

                    //仅仅通过路由键将交换器和队列绑定起来
                    channel.QueueBind(queue: queueName, exchange: exchangeName, routingKey: queueName, arguments: null);

                    #endregion 声明

                    #region 发送
                    // Persistent messages on the durable queue declared above are kept across a
                    // broker restart.
                    IBasicProperties properties = channel.CreateBasicProperties();
                    //指定为true则为持久化消息
                    properties.Persistent = true;
                    //压缩传输
                    channel.BasicPublish(exchange: exchangeName, routingKey: queueName, basicProperties: properties, body: WriteGzip(JsonConvert.SerializeObject(inputDto.PushData)));
                    #endregion 发送
                }
            }
        }

        /// <summary>
        /// Gzip压缩字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] WriteGzip(string str)
        {
            // The consumer must gunzip the body and then decode it as UTF-8 to get the JSON back.
            byte[] _body = Encoding.UTF8.GetBytes(str);
            using (var compressedStream = new MemoryStream())
            {
                // Passing true keeps compressedStream open after the gzip stream closes, so
                // ToArray can still read it.
                using (GZipStream gzipStream = new GZipStream(compressedStream, CompressionMode.Compress, true))
                {
                    gzipStream.Write(_body, 0, _body.Length);
                    gzipStream.Close();//注意要在GZipStream被系统自动释放之前关闭，否则会出现文件压缩不完全的现象。
                }
                //压缩后的数据 
                return compressedStream.ToArray();

            }
        }



    }
}
