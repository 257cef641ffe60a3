// Test helpers: headless Chromium on the running page, sign-in, waiting for the async
// postbacks and the timer ticks to settle, and reads of the test database.
const { chromium } = require('playwright-core');
const { execFileSync } = require('node:child_process');
const path = require('node:path');

const BASE = `http://127.0.0.1:${process.env.PORT || 8080}/adminvg.aspx`;
const DB = process.env.DB || path.join(process.env.RUN || path.join(__dirname, '..', '.run'), 'test.db');

async function open() {
    const browser = await chromium.launch({
        executablePath: '/usr/bin/chromium',
        args: ['--headless', '--no-sandbox', '--disable-gpu', '--disable-quic', '--no-first-run',
               '--disable-background-networking', '--disable-component-update', '--disable-sync'],
    });
    const page = await browser.newPage();
    page.on('dialog', d => d.accept());
    await page.goto(BASE);
    await settle(page);
    return { browser, page };
}

// Waits until no async postback has run for a second (Timer1 ticks follow many handlers).
async function settle(page) {
    let quiet = 0;
    for (let i = 0; i < 300 && quiet < 10; i++) {
        await page.waitForTimeout(100);
        const busy = await page.evaluate(() => {
            const prm = window.Sys && Sys.WebForms && Sys.WebForms.PageRequestManager.getInstance();
            return !!(prm && prm.get_isInAsyncPostBack());
        });
        quiet = busy ? 0 : quiet + 1;
    }
}

async function click(page, selector) {
    await page.click(selector);
    await settle(page);
}

async function signIn(page, user = 'administrator', password = 'admin') {
    await page.fill('#username', user);
    await page.fill('#password', password);
    await click(page, '#but0');
}

// write: with the stand-in's conversion triggers off (their functions exist only in the stand-in),
// for rows of tables the page only reads, with values that need no conversion.
// Opens a browser, runs fn(page) and closes the browser.
async function session(fn) {
    const { browser, page } = await open();
    try { await fn(page); } finally { await browser.close(); }
}

// Signs in as the administrator and goes past the wizard (shown while no queue is active).
async function signInHome(page) {
    await signIn(page);
    if (await page.isVisible('#but03_1')) await click(page, '#but03_1');
}

// A session signed in to the admin home in English.
function adminSession(fn) {
    return session(async page => {
        await signInHome(page);
        if (!/english_selected/.test(await page.getAttribute('#englishflag', 'src'))) await click(page, '#englishflag');
        await fn(page);
    });
}

// Opens a screen through its menu mode as leftpanel(n) does (for the screens the licence hides).
async function mode(page, n) {
    await page.evaluate(n => { leftpanel(n); document.getElementById('CancelRef').click(); }, n);
    await settle(page);
}

function sql(query, write) {
    const args = write ? ['-cmd', '.dbconfig enable_trigger off', DB, query] : [DB, query];
    return execFileSync('sqlite3', args, { encoding: 'utf8' }).trim();
}

module.exports = { open, settle, click, signIn, signInHome, session, adminSession, mode, sql, BASE };
